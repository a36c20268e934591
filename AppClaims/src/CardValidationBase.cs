global using CardValidationBase = App.Claims.ICreditCardValidator;
