global using VersionChecker = App.Claims.IVersionChecker;
