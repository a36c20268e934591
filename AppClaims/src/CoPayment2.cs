// The other generation's co-payment is the running program's CoPaymentSummary.
global using CoPayment2 = App.Claims.CoPaymentSummary;
