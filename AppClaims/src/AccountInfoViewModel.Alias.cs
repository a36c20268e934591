// The bank account of a claim request, as the other generation's claim flows name it.
global using AccountInfoViewModel = App.Claims.BankAccount3;
