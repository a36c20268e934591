global using AccessRequest = App.Claims.AccessVerificationSession;
