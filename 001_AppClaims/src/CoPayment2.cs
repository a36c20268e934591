global using CoPayment2 = App.Claims.CoPaymentSummary;
