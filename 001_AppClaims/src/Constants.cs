namespace App.Claims
{
    internal static class Constants
    {
        public const string HostNameVerificationFailed = "HostNameVerificationFailed";
        public const string CertificatePinningFailed = "CertificatePinningFailed";

        internal static class BffUserClaims
        {
            public const string IdpHint = "idp_hint";
            public const string SignupCategory = "signup_category";
        }
    }
}
