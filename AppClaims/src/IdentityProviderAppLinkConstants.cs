namespace App.Claims
{
    /// <summary>
    /// Keys and values of the identity provider's app-link callback data.
    /// </summary>
    internal static class IdentityProviderAppLinkConstants
    {
        public const string CallbackIsCalledDomainKey = "isCalledDomain";

        public const string MatchedValueForCalledDomain = "true";
    }
}
