global using ITreatmentClaimFlow = App.Claims.IMemberSelection;
