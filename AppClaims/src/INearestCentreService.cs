// The other generation's nearest-centre service is the running program's INearestBranchService.
global using INearestCentreService = App.Claims.INearestBranchService;
