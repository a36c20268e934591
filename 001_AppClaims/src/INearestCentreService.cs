global using INearestCentreService = App.Claims.INearestBranchService;
