/*
 * String constants for the launch intent, the default digital card name key and the partner app
 * path.
 */
namespace App.Claims
{
    internal static class MyBravavelConstants
    {
        public const string LaunchViaIntent = "setup";
        public const string AndroidDefaultDigitalCardNameKey = "digitalCard.defaultName";
        public const string PartnerAppPath = "partner";
    }
}
