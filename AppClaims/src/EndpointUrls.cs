/*
 * Holds the app's fixed endpoint addresses: three literal URL constants and three Uri values built
 * once at type initialization from string-table entries. ProviderSearchUri is resolved relative to
 * ProviderBaseUri, so it must be declared after it.
 */
using System;

namespace App.Claims
{
    internal static class EndpointUrls
    {
        internal const string FindProviderUrl = "https://www.healthfund.example/find-a-provider/hs";
        internal const string RewardsCallbackUrl = "https://liferewards.healthfund.example/oauth/healthfund/callback/";
        public const string DocumentStreamUrl = "https://www.healthfund.example/DocumentStreamWeb";
        internal static readonly Uri ServiceBaseUri = new Uri(StringTable3.GetString(95709));
        internal static readonly Uri ProviderBaseUri = new Uri(StringTable3.GetString(95395));
        internal static readonly Uri ProviderSearchUri = new Uri(ProviderBaseUri, StringTable3.GetString(95616));
    }
}
