// The claim item envelope, as the other generation names it.
global using ApiResponse = App.Claims.ApiEnvelope;
