global using IConnectivityService = App.Claims.ClaimStatusService;
