// A claim flow that lists its steps, as the other generation's claim flows name it.
global using IClaimDetailsProvider = App.Claims.IStepList;
