/*
 * Cipher transformation strings in algorithm/mode/padding form, plus the provider name Android
 * uses for its keystore.
 */
namespace App.Claims
{
    static class CipherConstants
    {
        public const string Pkcs5Padding = "PKCS5Padding";
        public const string AesCbcPkcs5Padding = "AES/CBC/PKCS5Padding";
        public const string AesCbcPkcs7Padding = "AES/CBC/PKCS7Padding";
        public const string AndroidKeyStoreProvider = "AndroidKeyStore";
    }
}
