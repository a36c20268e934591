global using AppPathProvider = App.Claims.IAppPaths;
