global using BillableItem = App.Claims.ClaimItemViewModel2;
