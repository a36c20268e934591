global using ApiResponse = App.Claims.ApiEnvelope;
