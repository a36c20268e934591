global using ProviderDetails = App.Claims.HealthProvider;
