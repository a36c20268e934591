/*
 * An analytics name constant for the call-link widget, grouped under Widget.
 */
namespace App.Claims
{
    internal static class AnalyticsConstants
    {
        internal static class Widget
        {
            public const string CallLink_CpnPhoneNumber = "CallLink_CpnPhoneNumber";
        }
    }
}
