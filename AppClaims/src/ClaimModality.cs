// A claim modality, as the other generation names it, is the running program's ClaimForm.
global using ClaimModality = App.Claims.ClaimForm;
