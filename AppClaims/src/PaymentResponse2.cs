global using PaymentResponse2 = App.Claims.PaymentResponse;
