/*
 * Regex patterns for checking Oshc claim email addresses and mobile numbers.
 */
namespace App.Claims
{
    internal static class OshcValidationConstants
    {
        public const string EmailRegex = @"[^@\s]+@[^@\s]+\.[^@\s]+([^@\s\.])";
        /// <summary>
        /// Anchored at both ends: an optional leading plus, then 8 to 15 digits only, so
        /// "+61412345678" passes and a number containing spaces fails.
        /// </summary>
        public const string MobileRegex = @"^\+?[0-9]{8,15}$";
    }
}
