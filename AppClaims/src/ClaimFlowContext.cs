global using ClaimFlowContext = App.Claims.IClaimFlowService;
