// The other generation's medical treatment step is the running program's ClaimTreatmentsViewModel3.
global using MedicalItemViewModel = App.Claims.ClaimTreatmentsViewModel3;
