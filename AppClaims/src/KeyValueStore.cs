using System;
using System.Globalization;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Platform-agnostic abstract class representing a storage service.
    /// </summary>
    public abstract class KeyValueStore : IPreferenceStore
    {
        /// <summary>
        /// Removes all items from local storage.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public abstract Task ClearAsync();

        /// <summary>
        /// Deletes an item from local storage by key.
        /// </summary>
        /// <param name="key">The key of the item to delete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public abstract Task DeleteItemAsync(string key);

        /// <summary>
        /// Retrieves a string value from local storage asynchronously by key.
        /// </summary>
        /// <param name="key">The key of the item to retrieve.</param>
        /// <returns>The string value associated with the specified key.</returns>
        public abstract Task<string> GetStringAsync(string key);

        /// <summary>
        /// Saves a string value in local storage.
        /// </summary>
        /// <param name="key">The key to store the value against, should be unique.</param>
        /// <param name="value">String value that needs to be saved.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public abstract Task SaveStringAsync(string key, string value);

        /// <summary>
        /// Retrieves a string value from local storage asynchronously by BravavelMemberDeviceIdentifier and a key.
        /// </summary>
        /// <param name="key">The key of the local storage.</param>
        /// <param name="bravavelMemberDeviceIdentifier">The BravavelMemberDeviceIdentifier.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task<string> GetStringAsync(string key, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            var keyValue = BuildMemberKey(key, bravavelMemberDeviceIdentifier);
            // With no member identity this returns a completed task holding null. It never falls
            // back to the unscoped key, so a value saved without a member is not visible here.
            return string.IsNullOrEmpty(keyValue) ? Task.FromResult<string>(null) : GetStringAsync(keyValue);
        }

        /// <summary>
        /// Retrieves a Boolean value from local storage. It will return null if Value not available.
        /// After Retrieving the value, it will convert the value into Boolean.
        /// </summary>
        /// <param name="key">The key for getting the Boolean value.</param>
        /// <returns>The value against key, if not available in local storage, null.</returns>
        public async Task<bool?> GetBoolAsync(string key)
        {
            // The abstract read runs on a thread-pool thread. ConfigureAwait(false) keeps the
            // parse from resuming on the caller's context, so the result may complete off the UI
            // thread.
            var value = await Task.Run(async () => await GetStringAsync(key).ConfigureAwait(false)).ConfigureAwait(false);

            // Any text that is not "True" or "False" (ignoring case), including null or an empty
            // string, reads back as null rather than throwing. bool.ToString writes "True" or
            // "False", so saved values round-trip.
            return bool.TryParse(value, out var result) ? result : null;
        }

        /// <summary>
        /// Retrieves a Boolean value from local storage. It will return null if Value not available.
        /// After Retrieving the value, it will convert the value into Boolean.
        /// </summary>
        /// <param name="key">The key of the local storage.</param>
        /// <param name="bravavelMemberDeviceIdentifier">The BravavelMemberDeviceIdentifier.</param>
        /// <returns> The value against key, if not available in local storage, null.</returns>
        public Task<bool?> GetBoolAsync(string key, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            var keyValue = BuildMemberKey(key, bravavelMemberDeviceIdentifier);
            // A null identity short-circuits before the thread-pool read in GetBoolAsync is
            // started.
            return string.IsNullOrEmpty(keyValue) ? Task.FromResult<bool?>(null) : GetBoolAsync(keyValue);
        }

        /// <summary>
        /// Retrieves a DateTime value from local storage. It will return null if Value not available.
        /// After Retrieving the value, it will convert the value into DateTime.
        /// </summary>
        /// <param name="key">The key for getting the DateTime value.</param>
        /// <returns>The value against key, if not available in local storage, null.</returns>
        public async Task<DateTime?> GetDateTimeAsync(string key)
        {
            var value = await Task.Run(async () => await GetStringAsync(key).ConfigureAwait(false)).ConfigureAwait(false);

            // The text must match StorageFormats.DateTimeFormat exactly, in invariant culture.
            // Text saved under another format, or an empty string, yields null. AdjustToUniversal
            // converts a value whose text carries a zone offset to UTC, so the Kind read back can
            // differ from the Kind that was saved.
            return DateTime.TryParseExact(value, StorageFormats.DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var result) ? result : null;
        }

        /// <summary>
        /// Retrieves a DateTime value from local storage. It will return null if Value not available.
        /// After Retrieving the value, it will convert the value into DateTime.
        /// </summary>
        /// <param name="key">The key of the local storage.</param>
        /// <param name="bravavelMemberDeviceIdentifier">The BravavelMemberDeviceIdentifier.</param>
        /// <returns>A task representing the asynchronous operation.</returns> 
        public Task<DateTime?> GetDateTimeAsync(string key, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            var keyValue = BuildMemberKey(key, bravavelMemberDeviceIdentifier);
            // A null identity gives null here, the same result as a missing or unparsable stored
            // date.
            return string.IsNullOrEmpty(keyValue) ? Task.FromResult<DateTime?>(null) : GetDateTimeAsync(keyValue);
        }

        /// <summary>
        /// Retrieves an Integer value from local storage. It will return null if Value not available.
        /// After Retrieving the value, it will convert the value into Integer.
        /// </summary>
        /// <param name="key">The key for getting the Integer value.</param>
        /// <returns>The value against key, if not available in local storage, null.</returns>
        public async Task<int?> GetIntAsync(string key)
        {
            // Reads go through the same thread-pool hop as the other typed getters. A missing key
            // and unparsable text both end as null.
            var value = await Task.Run(async () => await GetStringAsync(key).ConfigureAwait(false)).ConfigureAwait(false);

            // Values outside the int range or with non-digit text fail TryParse and come back as
            // null, not as an error.
            return int.TryParse(value, out var result) ? result : null;
        }

        /// <summary>
        /// Retrieves an Integer value from local storage. It will return null if Value not available.
        /// After Retrieving the value, it will convert the value into Integer.
        /// </summary>
        /// <param name="key">The key of the local storage.</param>
        /// <param name="bravavelMemberDeviceIdentifier">The BravavelMemberDeviceIdentifier.</param>
        /// <returns>The value against key, if not available in local storage, null.</returns>
        public Task<int?> GetIntAsync(string key, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            var keyValue = BuildMemberKey(key, bravavelMemberDeviceIdentifier);
            return string.IsNullOrEmpty(keyValue) ? Task.FromResult<int?>(null) : GetIntAsync(keyValue);
        }

        /// <summary>
        /// Saves a boolean value in Local storage.
        /// </summary>
        /// <param name="key">The key to store the value against, should be unique.</param>
        /// <param name="value">Boolean value that needs to be saved.</param>
        public async Task SaveBoolAsync(string key, bool? value)
        {
            string result;

            if (value == null)
            {
                // A null value is stored as an empty string rather than deleted, so the key stays
                // present. bool.TryParse rejects the empty string, which is why GetBoolAsync turns
                // it back into null.
                result = string.Empty;
            }
            else
            {
                var keyValue = value.Value;
                result = keyValue.ToString();
            }

            await SaveStringAsync(key, result).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves a Boolean value in Local storage using BravavelMemberDeviceIdentifier.
        /// </summary>
        /// <param name="key">Key of the local storage.</param>
        /// <param name="value">Value that needs to be saved.</param>
        /// <param name="bravavelMemberDeviceIdentifier">The bravavel member device identifier.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task SaveBoolAsync(string key, bool? value, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            var keyValue = BuildMemberKey(key, bravavelMemberDeviceIdentifier);
            // A missing identity makes the save a silent no-op. Callers get a completed task and
            // no sign that nothing was written.
            return string.IsNullOrEmpty(keyValue) ? Task.CompletedTask : SaveBoolAsync(keyValue, value);
        }

        /// <summary>
        /// Saves a DateTime value in Local storage.
        /// </summary>
        /// <param name="key">The key to store the value against, should be unique.</param>
        /// <param name="value">DateTime value that needs to be saved.</param>
        public async Task SaveDateTimeAsync(string key, DateTime? value)
        {
            string result;

            if (value == null)
            {
                // An empty string stands for "no date". TryParseExact fails on it, so a later read
                // returns null.
                result = string.Empty;
            }
            else
            {
                var keyValue = value.Value;
                // This format and culture must stay identical to the ones GetDateTimeAsync parses
                // with. Otherwise every stored date reads back as null.
                result = keyValue.ToString(StorageFormats.DateTimeFormat, CultureInfo.InvariantCulture);
            }

            await SaveStringAsync(key, result).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves a DateTime value in Local storage using BravavelMemberDeviceIdentifier.
        /// </summary>
        /// <param name="key">Key of the local storage.</param>
        /// <param name="value">Value that needs to be saved.</param>
        /// <param name="bravavelMemberDeviceIdentifier">The bravavel member device identifier.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task SaveDateTimeAsync(string key, DateTime? value, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            var keyValue = BuildMemberKey(key, bravavelMemberDeviceIdentifier);
            return string.IsNullOrEmpty(keyValue) ? Task.CompletedTask : SaveDateTimeAsync(keyValue, value);
        }

        /// <summary>
        /// Saves a integer value in Local storage.
        /// </summary>
        /// <param name="key">The key to store the value against, should be unique.</param>
        /// <param name="value">Integer value that needs to be saved.</param>
        public async Task SaveIntAsync(string key, int? value)
        {
            string result;

            if (value == null)
            {
                // As with the other typed saves, null is kept as an empty entry, not a removal.
                // Use DeleteItemAsync to drop the key.
                result = string.Empty;
            }
            else
            {
                var keyValue = value.Value;
                // Invariant culture keeps the stored text free of culture-specific symbols, so a
                // value written under one device culture reads back the same.
                result = keyValue.ToString(CultureInfo.InvariantCulture);
            }

            await SaveStringAsync(key, result).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves a integer value in Local storage using BravavelMemberDeviceIdentifier.
        /// </summary>
        /// <param name="key">Key of the local storage.</param>
        /// <param name="value">Value that needs to be saved.</param>
        /// <param name="bravavelMemberDeviceIdentifier">The bravavel member device identifier.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task SaveIntAsync(string key, int? value, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            var keyValue = BuildMemberKey(key, bravavelMemberDeviceIdentifier);
            return string.IsNullOrEmpty(keyValue) ? Task.CompletedTask : SaveIntAsync(keyValue, value);
        }

        /// <summary>
        /// Saves a string value in local storage using BravavelMemberDeviceIdentifier.
        /// </summary>
        /// <param name="key">Key of the local storage.</param>
        /// <param name="value">Value that needs to be saved.</param>
        /// <param name="bravavelMemberDeviceIdentifier">The bravavel member device identifier.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task SaveStringAsync(string key, string value, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            var keyValue = BuildMemberKey(key, bravavelMemberDeviceIdentifier);
            // Unlike the typed saves, the string value passes through unchanged, so a null value
            // goes to the platform store as null.
            return string.IsNullOrEmpty(keyValue) ? Task.CompletedTask : SaveStringAsync(keyValue, value);
        }

        /// <summary>
        /// Deletes an item from local storage using BravavelMemberDeviceIdentifier.
        /// </summary>
        /// <param name="key">Key of the local storage.</param>
        /// <param name="bravavelMemberDeviceIdentifier">The bravavel member device identifier.</param>
        /// <returns> Task.</returns>
        public Task DeleteItemAsync(string key, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            var keyValue = BuildMemberKey(key, bravavelMemberDeviceIdentifier);
            // Without an identity nothing is deleted. A per-member entry can only be removed when
            // the same membership number and suffix are supplied.
            return string.IsNullOrEmpty(keyValue) ? Task.CompletedTask : DeleteItemAsync(keyValue);
        }

        /// <summary>
        /// Append member identification to the key.
        /// </summary>
        /// <param name="key">Key to review.</param>
        /// <param name="bravavelMemberDeviceIdentifier">BravavelMemberDeviceIdentifier to append.</param>
        /// <returns>A string with the changes.</returns>
        private string BuildMemberKey(string key, IMemberIdentity bravavelMemberDeviceIdentifier)
        {
            // Only a null identity yields a null key, which the member overloads treat as "no
            // member": reads return null and writes and deletes do nothing. The key is the
            // caller's key followed by MembershipNumber, the NotClearOnLogout marker, Suffix and
            // the marker again. Changing this layout orphans every value already stored under the
            // old keys.
            return bravavelMemberDeviceIdentifier == null ? null : $"{key}{bravavelMemberDeviceIdentifier.MembershipNumber}{StorageKeys.NotClearOnLogout}{bravavelMemberDeviceIdentifier.Suffix}{StorageKeys.NotClearOnLogout}";
        }
    }
}
