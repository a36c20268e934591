// The other version's name for the top-up bonus node.
global using BenefitSummaryItem = App.Claims.TopUpBonusLimit;
