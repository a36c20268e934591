namespace App.Claims
{
    using System;

    /// <summary>
    /// External links class.
    /// </summary>
    internal static class ExternalLinks
    {
        /// <summary>
        /// The provider search url
        /// </summary>
        internal const string ProviderSearchUrl = "https://www.healthfund.example/find-a-provider/hs";

        /// <summary>
        /// The live rewards callback url
        /// </summary>
        internal const string LifeRewardsCallbackUrl = "https://liferewards.healthfund.example/oauth/partner/callback/";

        /// <summary>
        /// Document web url
        /// </summary>
        public const string DocumentStreamUrl = "https://www.healthfund.example/DocumentStreamWeb";

        /// <summary>
        /// The maps uri
        /// </summary>
        internal static readonly Uri PrimaryUri = new Uri("https://maps.google.com/maps");

        /// <summary>
        /// The provider hub uri
        /// </summary>
        internal static readonly Uri BaseUri = new Uri(ProviderSearchUrl);

        /// <summary>
        /// The maps hub path uri
        /// </summary>
        internal static readonly Uri CombinedUri = new Uri(BaseUri, "map");
    }
}
