using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    /// <summary>
    /// The configuration groups.
    /// </summary>
    internal enum ConfigurationGroup
    {
        /// <summary>
        /// General configuration.
        /// </summary>
        General = 0,

        /// <summary>
        /// Claims configuration.
        /// </summary>
        Claims = 1,

        /// <summary>
        /// Benefits configuration.
        /// </summary>
        Benefits = 2,

        /// <summary>
        /// Networking configuration.
        /// </summary>
        Networking = 3,

        /// <summary>
        /// Security configuration.
        /// </summary>
        Security = 4,

        /// <summary>
        /// Display configuration.
        /// </summary>
        Display = 5,

        /// <summary>
        /// Diagnostics configuration.
        /// </summary>
        Diagnostics = 6,
    }

    /// <summary>
    /// Typed configuration lookups. A missing key never throws; it yields a default value instead:
    /// an empty string, 0, false, a zero TimeSpan or an empty array. A real stored zero or false
    /// therefore looks the same as an absent key. IsFeatureOnAsync is the exception: it returns
    /// defaultValue when the config is missing, and that defaults to true, so an unconfigured
    /// feature counts as on. Pass false explicitly for features that must stay off unless
    /// configured. EnableRedirectionAsync changes the value reported by IsRedirectEnabled.
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// Gets a Boolean value indicating whether redirect is enabled.
        /// </summary>
        bool IsRedirectEnabled { get; }

        /// <summary>
        /// Enable or disable redirect.
        /// </summary>
        /// <param name="enabled"> Whether redirect is enabled. </param>
        /// <returns> An awaitable task. </returns>
        Task EnableRedirectionAsync(bool enabled);

        /// <summary>
        /// Returns a url for a key.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <returns>An URI.</returns>
        Task<Uri> GetUriAsync(ConfigurationKeys key);

        /// <summary>
        /// Returns the string value for a given key.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <returns>The string value or an empty string if not found.</returns>
        Task<string> GetStringAsync(ConfigurationKeys key);

        /// <summary>
        /// Returns a long value for a given key.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <returns>The long or 0 if not found.</returns>
        Task<long> GetLongAsync(ConfigurationKeys key);

        /// <summary>
        /// Returns an integer value for a given key.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <returns>The integer or 0 if not found.</returns>
        Task<int> GetIntAsync(ConfigurationKeys key);

        /// <summary>
        /// Returns a boolean value for a given key.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <returns>The boolean or false if no key is found.</returns>
        Task<bool> GetBoolAsync(ConfigurationKeys key);

        /// <summary>
        /// Returns a timespan value for a given key.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <returns>The timespan or 0 ticks if not found.</returns>
        Task<TimeSpan> GetTimespanAsync(ConfigurationKeys key);

        /// <summary>
        /// Returns a string array for a given key.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <returns>The string array or an empty array if not found.</returns>
        Task<string[]> GetStringArrayAsync(ConfigurationKeys key);

        Task<int> GetValueForFlagAsync(string flag);

        /// <summary>
        /// Returns a list of web redirect URL's.
        /// </summary>
        /// <param name="key"> The key for finding web redirect URLs. </param>
        Task<List<RedirectUrlData>> GetWebRedirectUrlManageCoverAsync(ConfigurationKeys key);

        /// <summary>
        /// Is the feature on.
        /// </summary>
        /// <param name="feature">Name of feature.</param>
        /// <param name="defaultValue">The default value if config is not found. Defaults to true.</param>
        /// <returns>A boolean.</returns>
        Task<bool> IsFeatureOnAsync(CardFlags feature, bool defaultValue = true);
    }
}
