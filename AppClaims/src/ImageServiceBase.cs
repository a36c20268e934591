global using ImageServiceBase = App.Claims.ImageFileService;
