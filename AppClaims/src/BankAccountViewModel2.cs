global using BankAccountViewModel2 = App.Claims.BankDetailsForm;
