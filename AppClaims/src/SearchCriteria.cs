// The pharmacy search step, as the other generation's screens name it.
global using SearchCriteria = App.Claims.IPharmacySearchStep;
