global using IClaimsStatisticsService = App.Claims.IStatisticsService;
