global using IImageService = App.Claims.IImageProcessor;
