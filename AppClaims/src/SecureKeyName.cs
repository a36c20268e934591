/*
 * Key under which the last stored phone number is kept.
 */
namespace App.Claims
{
    internal static class SecureKeyName
    {
        public const string LastStoredPhoneNumber = "LastStoredPhoneNumber";
    }
}
