/*
 * Reads remote configuration values by ConfigurationKeys as typed results: Uri, string, long, int,
 * bool, TimeSpan, string array or a redirect URL list. It also checks card features, and
 * redirection can be read and toggled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    public interface IRemoteConfiguration
    {
        bool IsRedirectEnabled { get; }

        Task EnableRedirectionAsync(bool isEnabled);

        Task<Uri> GetUriAsync(ConfigurationKeys key);

        Task<string> GetStringAsync(ConfigurationKeys key);

        Task<long> GetLongAsync(ConfigurationKeys key);

        Task<int> GetIntAsync(ConfigurationKeys key);

        Task<bool> GetBoolAsync(ConfigurationKeys key);

        Task<TimeSpan> GetTimespanAsync(ConfigurationKeys key);

        Task<string[]> GetStringArrayAsync(ConfigurationKeys key);

        Task<List<WebRedirectUrl>> GetWebRedirectUrlManageCoverAsync(ConfigurationKeys key);

        /// <summary>
        /// When the caller omits defaultValue, it is true.
        /// </summary>
        Task<bool> IsFeatureOnAsync(CardFeature feature, bool defaultValue = true);
    }
}
