// A claim flow with a pharmacy treatment list, as the other generation's claim flows name it.
global using ClaimFlowModel = App.Claims.ConsultClaimFlow;
