global using PinningKeyProviderBase = App.Claims.IPinningService;
