// The other generation's final-claim step is the running program's orthodontic claim step.
global using FinalClaimViewModel = App.Claims.OrthodonticClaimViewModel;
