global using IRatingAware = App.Claims.IRatingEligibility;
