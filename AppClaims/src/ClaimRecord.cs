// The bonus benefit, as the other generation's benefit tree names it, is the running program's BenefitLimit.
global using ClaimRecord = App.Claims.BenefitLimit;
