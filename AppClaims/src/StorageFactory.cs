/*
 * Builds encrypted key-storage preference stores on Android, each a FileEncryptedStore bound to
 * the "AndroidKeyStore" provider. CreateStore is the core path: it rejects an alias equal to the
 * preferences file name, builds key parameters from the device SDK level and the password, and
 * wraps them. The Default and Rekey variants call it, and the Rekey ones rekey the store before
 * returning when it reports no usable key. Other methods build stores from fixed legacy or default
 * parameters, and one asks the keyguard service whether the device has a secure lock.
 */
using Android.Content;

namespace App.Claims
{
    internal static class StorageFactory
    {
        /// <summary>
        /// Builds the key store with AES and the current SDK level, then wraps it without checking
        /// for or creating a key; callers that need a ready key use CreateStoreAndRekey.
        /// </summary>
        public static IKeyStoragePreferences CreateStore(Context context, string keyAlias, string prefsFile, string preferenceBase, int iterationCount, string password, bool requireBioAuth)
        {
            int b = 0;
            // The comparison is ordinal and case-sensitive, so "Prefs" with "prefs" passes while
            // "prefs" with "prefs" throws.
            if (keyAlias == prefsFile)
            {
                b = 1;
            }

            if (b == 1)
            {
                throw new Java.Lang.IllegalArgumentException("In ICS key and alias cannot be same");
            }

            IKeyStore keyStore = KeyParameterBuilder.Build(
                context,
                Android.OS.Build.VERSION.SdkInt,
                prefsFile,
                preferenceBase,
                iterationCount,
                "AES",
                password,
                new KeyGenListener());
            return new FileEncryptedStore(context, keyStore, keyAlias, "AndroidKeyStore", requireBioAuth);
        }

        public static IKeyStoragePreferences CreateStoreDefault(Context context, string keyAlias, string prefsFile, string preferenceBase, int iterationCount, string password)
        {
            return CreateStore(context, keyAlias, prefsFile, preferenceBase, iterationCount, password, false);
        }

        public static IKeyStoragePreferences CreateStoreAndRekey(Context context, string keyAlias, string prefsFile, string preferenceBase, int iterationCount, string password, bool requireBioAuth)
        {
            // Rekeying happens only when IsKeyAvailable is false, so an existing key is kept; the
            // new settings come from BiometricSettingsProvider.
            var data = CreateStore(context, keyAlias, prefsFile, preferenceBase, iterationCount, password, requireBioAuth);

            if (!data.IsKeyAvailable)
            {
                data.RekeyStorage(BiometricSettingsProvider.CreateSettings());
            }

            return data;
        }

        public static IKeyStoragePreferences CreateStoreDefaultAndRekey(Context context, string keyAlias, string prefsFile, string preferenceBase, int iterationCount, string password)
        {
            return CreateStoreAndRekey(context, keyAlias, prefsFile, preferenceBase, iterationCount, password, false);
        }

        public static IKeyStoragePreferences CreateLegacyStore(Context context, string keyAlias, string prefsFile, int iterationCount)
        {
            var keyParameters = new LegacyKeyParameters(prefsFile, "Confirm User", "Confirm Password", "Cancel", iterationCount);

            // Legacy stores always require biometric auth and, unlike the Rekey path, are rekeyed
            // with null settings.
            var store = new FileEncryptedStore(context, keyParameters, keyAlias, "AndroidKeyStore", true);
            if (!store.IsKeyAvailable)
            {
                store.RekeyStorage(null);
            }

            return store;
        }

        public static bool IsDeviceSecure(Context context)
        {
            return ((Android.App.KeyguardManager)context.GetSystemService(Context.KeyguardService)).IsKeyguardSecure;
        }

        public static IKeyStoragePreferences CreateStoreWithDefaultParams(Context context, string keyAlias, bool requireBioAuth)
        {
            var keyParameters = new DefaultKeyParameters();
            return new FileEncryptedStore(context, keyParameters, keyAlias, "AndroidKeyStore", requireBioAuth);
        }
    }
}
