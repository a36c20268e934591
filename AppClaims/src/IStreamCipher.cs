global using IStreamCipher = App.Claims.ICipherService;
