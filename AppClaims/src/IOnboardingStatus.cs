global using IOnboardingStatus = App.Claims.IOnboardingService;
