/*
 * Keeps string values in the platform's default preferences. Each operation runs synchronously and
 * returns an already completed task.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace App.Claims
{
    /// <summary>
    /// The fallback store: values are kept in the platform's preferences.
    /// </summary>
    internal sealed class RefreshService : FallbackStoreFactory
    {
        public override Task ClearAsync()
        {
            // Clear empties every entry in the default preferences, not only the keys this class
            // wrote.
            Preferences.Default.Clear();
            return Task.CompletedTask;
        }

        public override Task DeleteItemAsync(string key)
        {
            Preferences.Default.Remove(key);
            return Task.CompletedTask;
        }

        public override Task<string> GetStringAsync(string key)
        {
            // A missing key returns the default argument, which is null.
            return Task.FromResult(Preferences.Default.Get<string>(key, null));
        }

        public override Task SaveStringAsync(string key, string value)
        {
            Preferences.Default.Set(key, value);
            return Task.CompletedTask;
        }
    }
}
