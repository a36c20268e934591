/*
 * Collects string keys, patterns and formats shared across the app. These include notification
 * payload keys, intro video argument names, storage and preference keys, and validation patterns.
 * Nested groups hold user claim keys, the app scheme, a number format, a property key and a space
 * character.
 */
namespace App.Claims
{
    internal static class Constants
    {
        public const string HostNameVerificationFailed = "HostNameVerificationFailed";
        public const string CertificatePinningFailed = "CertificatePinningFailed";
        public const string ARGUMENT_INTRO_VIDEO_ACTION = "ARGUMENT_INTRO_VIDEO_ACTION";
        public const string ARGUMENT_INTRO_VIDEO_DESCRIPTION = "ARGUMENT_INTRO_VIDEO_DESCRIPTION";
        public const string ARGUMENT_INTRO_VIDEO_LOTTIE = "ARGUMENT_INTRO_VIDEO_LOTTIE";
        public const string ARGUMENT_INTRO_VIDEO_LOTTIE_DARK_MODE = "ARGUMENT_INTRO_VIDEO_LOTTIE_DARK_MODE";
        public const string ARGUMENT_INTRO_VIDEO_MARGIN = "ARGUMENT_INTRO_VIDEO_MARGIN";
        public const string ClaimCoPaymentCacheKey = "ClaimCoPayment";
        public const string ClaimModalityDataCacheKey = "ClaimModalityData";
        public const string ConfigurationListDelimiter = ", ";
        public const string CurrentPageLoginLocator = "onboarding";
        public const string EmailRegex = @"[^@\s]+@[^@\s]+\.[^@\s]+([^@\s\.])";
        /// <summary>
        /// The culture name for English as formatted in India.
        /// </summary>
        public const string IndianFormattedCultureString = "en-IN";
        public const string MemberHashKey = "MemberHash";
        public const string MyBravavelClaimContactNumberPreference = "MyBravavelClaimContactNumberPreference";
        public const string MyDetailsContactDetailScreen = "contact-details";
        /// <summary>
        /// U+00A0, a space that does not allow a line break.
        /// </summary>
        public const string NonBreakingSpace = "\u00A0";
        /// <summary>
        /// Equal to Android's Intent.ActionView action string.
        /// </summary>
        public const string NotificationActionResumeApp = Android.Content.Intent.ActionView;
        public const string NotificationCategoryId = "categoryTag";
        public const string NotificationCorrelationId = "correlationId";
        public const string NotificationDeeplinkingData = "url";
        public const string NotificationReceivedDate = "NotificationReceivedDate";
        /// <summary>
        /// Anchored and star-quantified, so the empty string also matches; "123" passes and "12a"
        /// fails.
        /// </summary>
        public const string NumberRegex = "^[0-9]*$";
        public const string OshcClaimContactNumberPreference = "OshcClaimContactNumberPreference";
        public const string Space = " ";
        public const string UserPreferenceType = "UserPreferenceType";

        // The text the device service gives for a cancelled biometric prompt.
        public static readonly string UserCancelledBiometric = StringTable3.Get(28243);

        /// <summary>
        /// Keys of two user claims: idp_hint and signup_category.
        /// </summary>
        internal static class BffUserClaims
        {
            public const string IdpHint = "idp_hint";
            public const string SignupCategory = "signup_category";
        }

        internal static class BravavelApp
        {
            /// <summary>
            /// The URI scheme used for the app's own links.
            /// </summary>
            public const string ApplicationScheme = "healthmember";
        }

        internal static class Format
        {
            /// <summary>
            /// .NET currency format with no decimals; e.g. 1234.4 formats as "$1,234" in the en-US
            /// culture.
            /// </summary>
            public const string DollarWithoutCents = "C0";
        }

        internal static class Properties
        {
            public const string MembersFirstPlatinumOptionApiCallInteractedKey = "MembersFirstPlatinumOptionApiCallInteracted";
        }

        internal static class Symbols
        {
            /// <summary>
            /// The char form of the Space string.
            /// </summary>
            public const char SpaceChar = ' ';
        }
    }
}
