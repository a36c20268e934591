// The other generation's image service is the running program's IImageProcessor.
global using IImageService = App.Claims.IImageProcessor;
