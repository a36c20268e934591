global using IServiceStarter = App.Claims.ISessionStarter;
