global using IClaimOperations = App.Claims.IProviderSearchStep;
