using Android.App;
using Android.Content;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace App.Claims
{
    /// <summary>
    /// Stores every value as a string in one private preferences file. Numbers, dates and bools are
    /// converted to text with the invariant culture, so they read back the same whatever the device
    /// locale.
    /// </summary>
    internal sealed class PreferenceStore : IEventPublisher, IPreferenceStore, IDisposable
    {
        /// <summary>
        /// File name of the preferences store. Changing it points the app at a new, empty file, and
        /// entries saved under the old name are no longer seen.
        /// </summary>
        private const string SHARED_PREFERENCES = "garvarel.shared.preferences";

        /// <summary>
        /// Set to null by Dispose, so every method called after disposal fails on this field.
        /// </summary>
        private ISharedPreferences sharedPrefs;

        /// <summary>
        /// Constructor for PreferenceStore, which will initialise a Android.Content.ISharedPreferences
        /// </summary>
        public PreferenceStore()
        {
            var context = Application.Context;
            // Private mode keeps the file readable only by this app.
            sharedPrefs = context.GetSharedPreferences(SHARED_PREFERENCES, FileCreationMode.Private);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Default implementation of IPreferenceStore

        /// <summary>
        /// Delete an object by key in the backing store. No-op if the key does not exist.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        public Task DeleteItemAsync(string key)
        {
            return Task.Run(
                () =>
                {
                    var editor = sharedPrefs.Edit();
                    // Apply updates the in-memory copy at once and writes to disk in the
                    // background, so a following read in this process already sees the change.
                    editor?.Remove(key)
                            ?.Apply();
                });
        }

        /// <summary>
        /// Delete an object by key in the backing store. No-op if the key does not exist.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="membershipInfo">A non-null contextual membership info.</param>
        public Task DeleteItemAsync(string key, IMemberIdentity membershipInfo)
        {
            return Task.Run(
                () =>
                {
                    var editor = sharedPrefs.Edit();
                    // Only the member-scoped entry is removed. A global entry with the same plain
                    // key stays.
                    editor?.Remove(TransformKey(key, membershipInfo))
                            ?.Apply();
                });
        }

        /// <summary>
        /// Retrieve the active string object for the given key. Returns null if the key is non-existent.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        public Task<string> GetStringAsync(string key)
        {
            return Task.Run(() => sharedPrefs.GetString(key, null));
        }

        /// <summary>
        /// Retrieve the active string object for the given key. Returns null if the key is non-existent.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="membershipInfo">A non-null contextual membership info.</param>
        public Task<string> GetStringAsync(string key, IMemberIdentity membershipInfo)
        {
            return Task.Run(() => sharedPrefs.GetString(TransformKey(key, membershipInfo), null));
        }

        /// <summary>
        /// Retrieve the active int object for the given key. Returns null if the key is non-existent.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        public async Task<int?> GetIntAsync(string key)
        {
            string valueAsString = await GetStringAsync(key);
            // A missing key gives a null string, which TryParse rejects, so both a missing key and
            // unparseable text come back as null.
            return int.TryParse(valueAsString, out int parsedValue) ? parsedValue : default(int?);
        }

        /// <summary>
        /// Retrieve the active int object for the given key. Returns null if the key is non-existent.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="membershipInfo">A non-null contextual membership info.</param>
        public async Task<int?> GetIntAsync(string key, IMemberIdentity membershipInfo)
        {
            // The member-scoped key is built here and then passed to the global overload, so it is
            // transformed once.
            string valueAsString = await GetStringAsync(TransformKey(key, membershipInfo));
            return int.TryParse(valueAsString, out int parsedValue) ? parsedValue : default(int?);
        }

        /// <summary>
        /// Retrieve the active DateTime object for the given key. Returns null if the key is non-existent.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        public async Task<DateTime?> GetDateTimeAsync(string key)
        {
            string storedDateTimeAsString = await GetStringAsync(key);
            // Uses the round-trip "o" format written by SaveDateTimeAsync(key, value). A value
            // written in any other format, including the "u" form used by the member overloads,
            // reads back as null.
            return DateTime.TryParseExact(storedDateTimeAsString,
                                          "o",
                                          CultureInfo.InvariantCulture,
                                          DateTimeStyles.AdjustToUniversal,
                                          out DateTime storedDateTime)
                ? storedDateTime
                : default(DateTime?);
        }

        /// <summary>
        /// Retrieve the active DateTime object for the given key. Returns null if the key is non-existent.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="membershipInfo">A non-null contextual membership info.</param>
        public async Task<DateTime?> GetDateTimeAsync(string key, IMemberIdentity membershipInfo)
        {
            string storedDateTimeAsString = await GetStringAsync(TransformKey(key, membershipInfo));
            // The member overloads use the "u" format, not the "o" format of the global pair. The
            // two pairs cannot read each other's values. "u" keeps no fractional seconds, so the
            // time read back is truncated to whole seconds.
            return DateTime.TryParseExact(storedDateTimeAsString,
                                          "u",
                                          CultureInfo.InvariantCulture,
                                          DateTimeStyles.AdjustToUniversal,
                                          out DateTime storedDateTime)
                ? storedDateTime
                : default(DateTime?);
        }

        /// <summary>
        /// Retrieve the active bool object for the given key. Returns null if the key is non-existent.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        public async Task<bool?> GetBoolAsync(string key)
        {
            string valueAsString = await GetStringAsync(key);
            // bool.TryParse accepts "True"/"False" in any case, which matches what SaveBoolAsync
            // writes.
            return bool.TryParse(valueAsString, out bool parsedValue) ? parsedValue : default(bool?);
        }

        /// <summary>
        /// Retrieve the active bool object for the given key. Returns null if the key is non-existent.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="membershipInfo">A non-null contextual membership info.</param>
        public async Task<bool?> GetBoolAsync(string key, IMemberIdentity membershipInfo)
        {
            string valueAsString = await GetStringAsync(TransformKey(key, membershipInfo));

            return bool.TryParse(valueAsString, out bool parsedValue) ? parsedValue : default(bool?);
        }

        /// <summary>
        /// Store a value with the given key, overwriting any existing stored value of that key.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="value">A non-null value for the key.</param>
        public Task SaveStringAsync(string key, string value)
        {
            return Task.Run(
                () =>
                {
                    var editor = sharedPrefs.Edit();
                    editor?.PutString(key, value)
                            ?.Apply();
                });
        }

        /// <summary>
        /// Store a value with the given key, overwriting any existing stored value of that key.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="value">A non-null value for the key.</param>
        /// <param name="membershipInfo">A non-null contextual membership info.</param>
        public Task SaveStringAsync(string key, string value, IMemberIdentity membershipInfo)
        {
            return Task.Run(
                () =>
                {
                    var editor = sharedPrefs.Edit();
                    editor?.PutString(TransformKey(key, membershipInfo), value)
                            ?.Apply();
                });
        }

        /// <summary>
        /// Store a value with the given key, overwriting any existing stored value of that key.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="value">A non-null value for the key.</param>
        public Task SaveIntAsync(string key, int? value)
        {
            // A null value stores a null string, and Android's PutString treats that as removing
            // the key. A later GetIntAsync then returns null.
            return SaveStringAsync(key, value?.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Store a value with the given key, overwriting any existing stored value of that key.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="value">A non-null value for the key.</param>
        /// <param name="membershipInfo">A non-null contextual membership info.</param>
        public Task SaveIntAsync(string key, int? value, IMemberIdentity membershipInfo)
        {
            return SaveStringAsync(TransformKey(key, membershipInfo),
                                   value?.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Store a value with the given key, overwriting any existing stored value of that key.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="value">A non-null value for the key.</param>
        public Task SaveDateTimeAsync(string key, DateTime? value)
        {
            // The "o" format keeps the full tick precision and the offset or kind, so the value
            // survives a save and read in this pair unchanged apart from the UTC adjustment on
            // reading.
            return SaveStringAsync(key, value?.ToString("o",
                                                        CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Store a value with the given key, overwriting any existing stored value of that key.
        /// </summary>
        /// <param name="key">A non-null key for the object.</param>
        /// <param name="value">A non-null value for the key.</param>
        /// <param name="membershipInfo">A non-null contextual membership info.</param>
        public Task SaveDateTimeAsync(string key, DateTime? value, IMemberIdentity membershipInfo)
        {
            return SaveStringAsync(TransformKey(key, membershipInfo),
                                   value?.ToString("u",
                                                   CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Stores the specified value of type bool
        /// </summary>
        /// <param name="key">The key value to be stored.</param>
        /// <param name="value">The value to be stored.</param>
        public Task SaveBoolAsync(string key, bool? value)
        {
            return SaveStringAsync(key, value?.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Stores the specified value of type bool
        /// </summary>
        /// <param name="key">The key value to be stored.</param>
        /// <param name="value">The value to be stored.</param>
        /// <param name="membershipInfo">The membership info associated with the key/value to be stored</param>
        public Task SaveBoolAsync(string key, bool? value, IMemberIdentity membershipInfo)
        {
            return SaveStringAsync(TransformKey(key, membershipInfo), value?.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Resets all the state/preferences of the service
        /// </summary>
        public Task ClearAsync()
        {
            return Task.Run(() =>
                            {
                                var editor = sharedPrefs.Edit();
                                // Clears every entry in this file, global and member-scoped alike.
                                editor?.Clear()
                                        ?.Apply();
                            });
        }

        #endregion

        /// <summary>
        /// Removes the specified set of keys from the Shared Preferences store
        /// </summary>
        /// <param name="keysToClear">One or more keys to be removed from the store</param>
        public async Task DeleteStringsAsync(params string[] keysToClear)
        {
            if (keysToClear != null)
            {
                // Each key is cleared by saving null. The removals run as parallel tasks, so no
                // order among them is kept.
                await Task.WhenAll(keysToClear.Select(ClearStringAsync));
            }
        }

        /// <summary>
        /// Free up the service resources.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Null check makes repeated Dispose calls a no-op after the first.
            if (sharedPrefs != null)
            {
                sharedPrefs.Dispose();
                sharedPrefs = null;
            }
        }

        /// <summary>
        /// Scopes a key to one member. For example, membership number 12345, suffix 01 and key
        /// "theme" give "12345-01-theme". Each part must be fixed in the same way, or values saved
        /// earlier are no longer found.
        /// </summary>
        private string TransformKey(string key, IMemberIdentity membershipInfo)
        {
            if (membershipInfo != null)
            {
                return $"{membershipInfo.MembershipNumber}-{membershipInfo.Suffix}-{key}";
            }

            // A null membership gives a null key instead of the plain key, so the member overloads
            // do not fall back to global entries.
            return default;
        }

        private Task ClearStringAsync(string key)
        {
            // Saving null removes the key, because Android's PutString with a null value acts as
            // Remove.
            return SaveStringAsync(key, null);
        }
    }
}
