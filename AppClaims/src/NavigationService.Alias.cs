global using NavigationService = App.Claims.IBackstackNavigationService;
