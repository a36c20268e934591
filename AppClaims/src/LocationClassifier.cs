global using LocationClassifier = App.Claims.ILocationService;
