namespace App.Claims
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Preferences service.
    /// </summary>
    public interface IPreferenceStore
    {
        /// <summary>
        /// Get string.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <returns>String value for the preference.</returns>
        Task<string> GetStringAsync(string key);

        /// <summary>
        /// Get string for a user.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <param name="user">
        /// The user to which the preference key will be assigned to. This can be
        /// <c>null</c>.
        /// </param>
        /// <returns>String value for the preference.</returns>
        Task<string> GetStringAsync(string key, IMemberIdentity user);

        /// <summary>
        /// Get integer.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <returns>Integer value for the preference.</returns>
        Task<int?> GetIntAsync(string key);

        /// <summary>
        /// Get integer for a user.
        /// </summary>
        /// <param name="key">Preferences key.</param>
        /// <param name="user">
        /// The user to which the preference key will be assigned to. This can be
        /// <c>null</c>.
        /// </param>
        /// <returns>Integer value for the preference.</returns>
        Task<int?> GetIntAsync(string key, IMemberIdentity user);

        /// <summary>
        /// Get DateTime.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <returns>DateTime value for the preference.</returns>
        Task<DateTime?> GetDateTimeAsync(string key);

        /// <summary>
        /// Get DateTime for a user.
        /// </summary>
        /// <param name="key">Preferences key.</param>
        /// <param name="user">
        /// The user to which the preference key will be assigned to. This can be
        /// <c>null</c>.
        /// </param>
        /// <returns>DateTime value for the preference.</returns>
        Task<DateTime?> GetDateTimeAsync(string key, IMemberIdentity user);

        /// <summary>
        /// Get Boolean.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <returns>Boolean value for the preference.</returns>
        Task<bool?> GetBoolAsync(string key);

        /// <summary>
        /// Get Boolean for a user.
        /// </summary>
        /// <param name="key">Preferences key.</param>
        /// <param name="user">
        /// The user to which the preference key will be assigned to. This can be
        /// <c>null</c>.
        /// </param>
        /// <returns>Boolean value for the preference.</returns>
        Task<bool?> GetBoolAsync(string key, IMemberIdentity user);

        /// <summary>
        /// Save string.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <param name="value"> String value.</param>
        /// <returns>Nothing or exception if failed.</returns>
        Task SaveStringAsync(string key, string value);

        /// <summary>
        /// Save string for a user.
        /// </summary>
        /// <param name="key">Preferences key.</param>
        /// <param name="value"> String value.</param>
        /// <param name="user">
        /// The user to which the preference key will be assigned to. This can be
        /// <c>null</c>.
        /// </param>
        /// <returns>Nothing or exception if failed.</returns>
        Task SaveStringAsync(string key, string value, IMemberIdentity user);

        /// <summary>
        /// Save integer.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <param name="value"> Integer value.</param>
        /// <returns>Nothing or exception if failed.</returns>
        Task SaveIntAsync(string key, int? value);

        /// <summary>
        /// Save integer for a user.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <param name="value"> Integer value.</param>
        /// <param name="user">
        /// The user to which the preference key will be assigned to. This can be
        /// <c>null</c>.
        /// </param>
        /// <returns>Nothing or exception if failed.</returns>
        Task SaveIntAsync(string key, int? value, IMemberIdentity user);

        /// <summary>
        /// Save DateTime.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <param name="value"> DateTime value.</param>
        /// <returns>Nothing or exception if failed.</returns>
        Task SaveDateTimeAsync(string key, DateTime? value);

        /// <summary>
        /// Save DateTime for a user.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <param name="value"> DateTime value.</param>
        /// <param name="user">
        /// The user to which the preference key will be assigned to. This can be
        /// <c>null</c>.
        /// </param>
        /// <returns>Nothing or exception if failed.</returns>
        Task SaveDateTimeAsync(string key, DateTime? value, IMemberIdentity user);

        /// <summary>
        /// Save Boolean.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <param name="value"> Boolean value.</param>
        /// <returns>Nothing or exception if failed.</returns>
        Task SaveBoolAsync(string key, bool? value);

        /// <summary>
        /// Save Boolean for a user.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <param name="value"> Boolean value.</param>
        /// <param name="user">
        /// The user to which the preference key will be assigned to. This can be
        /// <c>null</c>.
        /// </param>
        /// <returns>Nothing or exception if failed.</returns>
        Task SaveBoolAsync(string key, bool? value, IMemberIdentity user);

        /// <summary>
        /// Clears preferences.
        /// </summary>
        /// <returns>Nothing or exception if failed.</returns>
        Task ClearAsync();

        /// <summary>
        /// Delete item.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <returns>Task.</returns>
        Task DeleteItemAsync(string key);

        /// <summary>
        /// Delete item.
        /// </summary>
        /// <param name="key"> Preferences key.</param>
        /// <param name="user">
        /// The user to which the preference key will be assigned to. This can be
        /// <c>null</c>.
        /// </param>
        /// <returns>Task.</returns>
        Task DeleteItemAsync(string key, IMemberIdentity user);
    }
}
