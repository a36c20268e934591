global using ClaimModality = App.Claims.ClaimForm;
