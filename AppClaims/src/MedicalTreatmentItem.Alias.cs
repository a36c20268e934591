// The other version's name of a medical treatment line of a claim (UnsubmittedClaimDetailsViewModel.MedicalTreatments holds them).
global using MedicalTreatmentItem = App.Claims.ClaimItem5;
