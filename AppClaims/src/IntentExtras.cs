/*
 * Keys for Android intent extras: a verification URL, base URL, flow type, redirect URL, session
 * id, back-arrow flag and URL path. Each value equals its name.
 */
namespace App.Claims
{
    internal static class IntentExtras
    {
        public const string ARG_ACCESS_VERIFICATION_URL = "ARG_ACCESS_VERIFICATION_URL";
        public const string ARG_BASE_URL = "ARG_BASE_URL";
        public const string ARG_FLOW_TYPE = "ARG_FLOW_TYPE";
        public const string ARG_REDIRECT_URL = "ARG_REDIRECT_URL";
        public const string ARG_SESSION_ID = "ARG_SESSION_ID";
        public const string ARG_SHOW_BACK_ARROW = "ARG_SHOW_BACK_ARROW";
        public const string ARG_URL_PATH = "ARG_URL_PATH";
    }
}
