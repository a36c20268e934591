global using CreditCardModel = App.Claims.CardDetails;
