global using AuthResult = App.Claims.DownloadResult;
