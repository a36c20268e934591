/*
 * Key name for the medical history access token in the secure store.
 */
namespace App.Claims
{
    internal static class SecureKeyStoreConstants
    {
        public const string MedicalHistoryAccessTokenKey = "MedicalHistoryAccessToken";
    }
}
