// The terms step view model, as the other generation's terms screen names it.
global using TermsAgreementViewModel = App.Claims.ClaimTermsConfirmer;
