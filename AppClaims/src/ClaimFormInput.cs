global using ClaimFormInput = App.Claims.ClaimSubmission;
