// A claim flow that takes a bank account, as the other generation's claim flows name it.
global using IClaimFlowSerializer = App.Claims.IBankAccountStep;
