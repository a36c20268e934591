global using SystemMetadata = App.Claims.PinningConfiguration;
