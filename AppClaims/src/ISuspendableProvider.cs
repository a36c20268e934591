global using ISuspendableProvider = App.Claims.ClaimFlow2;
