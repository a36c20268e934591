using System;
using Android.Content;
using Android.Util;
using Convert = System.Convert;

namespace App.Claims
{
    /// <summary>
    /// Reads and writes salt stored in shared preferences, keeping an in-memory copy
    /// of each salt by its number.
    /// </summary>
    internal sealed class SaltStorage
    {
        private const string SaltPrefs = "Bravavel.Mobile.Droid.Vault.Salt.SaltBox";

        /// <summary>
        /// This cache is process-wide and keyed only by the salt number, not by the preferences
        /// name.
        /// </summary>
        private static readonly SparseArray<byte[]> salt = new SparseArray<byte[]>();

        /// <summary>
        /// Retrieves salt from the default shared preferences.
        /// </summary>
        public static byte[] LoadOrCreateSalt(Context context, int number, int size)
        {
            return LoadOrCreateSalt(context, number, size, "Bravavel.Mobile.Droid.Vault.Salt.SaltBox");
        }

        /// <summary>
        /// Retrieves salt from the in-memory copy; if it is missing or of the wrong size,
        /// loads it from the underlying shared preferences.
        /// </summary>
        public static byte[] LoadOrCreateSalt(Context context, int number, int size, string name)
        {
            // The preferences key comes from number, so 3 gives "NaCl-3".
            string key = SaltKeyForSize(number);
            byte[] result = RetrieveSalt(number);

            // Nothing is generated here. If preferences hold no valid salt, null is returned and
            // cached, and the caller must create and save new salt.
            if (IsSizeViolation(result, size))
            {
                // no salt to use or salt has potentially been tampered with
                result = LoadSharedPreferencesSalt(context, key, size, name);
                StoreSalt(number, result);
            }

            return result;
        }

        /// <summary>
        /// Generates the key value for stored salt in the shared preferences.
        /// </summary>
        private static string SaltKeyForSize(int size)
        {
            return string.Format("NaCl-{0}", size);
        }

        /// <summary>
        /// Standard save of salt to the underlying shared preferences mechanism.
        /// </summary>
        public static void SaveSalt(Context context, int number, byte[] salt, int size)
        {
            SaveSalt(context, number, salt, size, "Bravavel.Mobile.Droid.Vault.Salt.SaltBox");
        }

        /// <summary>
        /// Stores the specified salt in the underlying shared preferences mechanism.
        /// </summary>
        public static void SaveSalt(
            Context context,
            int number,
            byte[] salt,
            int size,
            string name)
        {
            string key = SaltKeyForSize(number);
            // Preferences are written first. A null or wrong-sized salt removes the stored entry
            // and clears the cached one, so passing null erases the salt for this number.
            StoreSharedPreferencesSalt(context, size, key, salt, name);

            if (IsSizeViolation(salt, size))
            {
                StoreSalt(number, null);
            }
            else
            {
                StoreSalt(number, salt);
            }
        }

        /// <summary>
        /// Reasons to throw away existing salt include such reasons as it's the wrong size
        /// and we want to replace it with a request that is correct.
        /// </summary>
        private static bool IsSizeViolation(byte[] salt, int size)
        {
            // The length must equal size exactly; longer salt is rejected as well as shorter.
            return (salt == null || salt.Length != size); // criteria to throw away existing salt
        }

        /// <summary>
        /// Writes salt to the specified shared preferences instance using the key and base-64
        /// encoding to store the bytes.
        /// </summary>
        private static void StoreSharedPreferencesSalt(Context ctx, int size, string key,
                byte[] bytes, string name)
        {
            ISharedPreferencesEditor editor = RetrievePreferencesForName(ctx, name).Edit();
            if (IsSizeViolation(bytes, size))
            {
                editor.Remove(key); // if we're giving junk just clear our currently saved salt
            }
            else
            {
                string encoded = Convert.ToBase64String(bytes);
                editor.PutString(key, encoded);
            }
            // Apply updates the in-memory preferences at once and writes to disk in the
            // background.
            editor.Apply();
        }

        /// <summary>
        /// Reads the base-64 salt from shared preferences into bytes and returns
        /// a potentially null value.
        /// </summary>
        private static byte[] LoadSharedPreferencesSalt(
            Context context,
            string key,
            int size,
            string name)
        {
            string encoded = RetrievePreferencesForName(context, name).GetString(key, null);
            if (encoded != null)
            {
                try
                {
                    var salt = Convert.FromBase64String(encoded);
                    // A stored value of another size counts as absent; it is never truncated or
                    // padded.
                    if (IsSizeViolation(salt, size))
                    {
                        return null;
                    }
                    return salt;
                }
                catch (FormatException fe)
                {
                    // odd that salt is malformed, however unlikely since we save from this data
                    Log.Warn(SaltPrefs, "Stored salt is invalid.", fe);
                }
            }
            // A missing, malformed or wrong-sized value all end here as null.
            return null;
        }

        /// <summary>
        /// Retrieves shared preferences for a specified name.
        /// </summary>
        private static ISharedPreferences RetrievePreferencesForName(
            Context context,
            string name)
        {
            // Private mode limits the file to this app's user ID.
            return context.GetSharedPreferences(name, FileCreationMode.Private);
        }

        /// <summary>
        /// Retrieves salt from the stored bytes value.
        /// </summary>
        private static byte[] RetrieveSalt(int size)
        {
            return salt.Get(size);
        }

        /// <summary>
        /// Store the specified salt value for retrieval at a later date.
        /// </summary>
        private static void StoreSalt(int size, byte[] value)
        {
            salt.Put(size, value);
        }
    }
}
