global using BenefitItem = App.Claims.ClaimItem3;
