global using Entitlements = App.Claims.ServiceBenefits;
