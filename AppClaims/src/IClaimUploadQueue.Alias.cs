global using IClaimUploadQueue = App.Claims.IClaimQueue;
