/*
 * Australian phone patterns: a 0 followed by nine digits; the second pattern also accepts a +61
 * prefix.
 */
namespace App.Claims
{
    internal static class RegexPattern
    {
        public const string AustraliaPhone = @"^0[0-9]{9}$";
        public const string AustraliaPhoneWithAreaCode = @"^(\+61|0)[0-9]{9}$";
    }
}
