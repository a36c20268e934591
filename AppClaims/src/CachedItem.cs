global using CachedItem = App.Claims.ClaimCheck;
