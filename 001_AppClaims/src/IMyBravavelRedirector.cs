global using IMyBravavelRedirector = App.Claims.IRedirectService;
