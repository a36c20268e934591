global using LoginMode = App.Claims.AuthMode;
