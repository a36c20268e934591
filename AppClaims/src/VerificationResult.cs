global using VerificationResult = App.Claims.PolicySet;
