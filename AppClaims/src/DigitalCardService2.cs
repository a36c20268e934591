global using DigitalCardService2 = App.Claims.IDigitalCardService;
