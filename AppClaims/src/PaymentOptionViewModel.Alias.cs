// The other version's name of the payment option screen's view model (PaymentOptionFragment2 is PaymentOptionFragment's other version).
global using PaymentOptionViewModel = App.Claims.PaymentPageViewModel;
