// A claim flow that takes a contact email, as the other generation's claim flows name it.
global using IClaimFlowSubmitter = App.Claims.IEmailStep;
