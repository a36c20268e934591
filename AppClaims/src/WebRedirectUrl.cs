global using WebRedirectUrl = App.Claims.RedirectUrlData;
