// An activity that may ask for a rating, as the other generation names it.
global using IRatingAware = App.Claims.IRatingEligibility;
