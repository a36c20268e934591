// The other version's name of a claim submission response that carries its queued request's id (ClaimFlowBase2, ClaimSubmitJob).
global using IRequestIdentified = App.Claims.IRequestTracked;
