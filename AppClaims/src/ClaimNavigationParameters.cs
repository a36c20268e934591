global using ClaimNavigationParameters = App.Claims.ClaimNavigation;
