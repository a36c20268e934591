namespace App.Claims
{
    internal static class MyBravavelConstants
    {
        public const string LaunchViaIntent = "LaunchViaIntent";
        public const string AndroidDefaultDigitalCardNameKey = "digitalCard.defaultName";
        public const string PartnerAppPath = "partner";
    }
}
