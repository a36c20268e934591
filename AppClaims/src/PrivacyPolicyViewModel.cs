global using PrivacyPolicyViewModel = App.Claims.UnderAgePolicyViewModel;
