// A year's co-payment of the pharmacy benefit, as the other generation's pharmacy item screen names it.
global using CoPaymentYearEntry = App.Claims.YearCoPayment;
