global using IAccountSessionService = App.Claims.IAccountActions;
