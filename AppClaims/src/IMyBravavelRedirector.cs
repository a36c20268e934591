// The other generation's redirector is the running program's IRedirectService.
global using IMyBravavelRedirector = App.Claims.IRedirectService;
