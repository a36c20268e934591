namespace App.Claims
{
    /// <summary>
    /// Defines a set of navigation keys for MFP navigation
    /// </summary>
    internal static class NavigationPaths
    {
        /// <summary>
        /// Each path is "main/" plus its segment; change both together so the path and segment
        /// still match.
        /// </summary>
        public const string DigitalCardPath = "main/digital-card";

        public const string DigitalCardSegment = "digital-card";

        public const string MessagingPath = "main/messaging";

        public const string MessagingSegment = "messaging";
    }
}
