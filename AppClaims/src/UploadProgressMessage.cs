global using UploadProgressMessage = App.Claims.UploadJob;
