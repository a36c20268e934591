// The treatment code drop-down adapter, as the other generation's treatment screen names it.
global using TreatmentItemAdapter = App.Claims.FilterableCollectionAdapter;
