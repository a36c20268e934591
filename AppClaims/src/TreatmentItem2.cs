global using TreatmentItem2 = App.Claims.DentalProcedure;
