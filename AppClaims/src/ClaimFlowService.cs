// The other generation's claim flow service is the running program's ClaimFlowController.
global using ClaimFlowService = App.Claims.ClaimFlowController;
