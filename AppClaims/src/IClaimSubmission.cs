global using IClaimSubmission = App.Claims.IContactDetailsStep;
