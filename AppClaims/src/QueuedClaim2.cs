global using QueuedClaim2 = App.Claims.ClaimQueue;
