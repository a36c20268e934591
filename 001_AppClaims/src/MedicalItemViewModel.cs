global using MedicalItemViewModel = App.Claims.ClaimTreatmentsViewModel3;
