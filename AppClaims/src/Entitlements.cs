// The other generation's entitlements are the running program's ServiceBenefits.
global using Entitlements = App.Claims.ServiceBenefits;
