/*
 * Supplies certificate pinning keys for a security scope and maps a host name to a scope. The
 * constructor starts three configuration URI lookups, which GetSecurityScopeForUriAsync awaits
 * later. GetPinningKeysAsync reads fixed certificate lists from remote configuration for First and
 * Fifth, returns none for Second, and for Third and Fourth filters server-supplied keys by the
 * scheme in each entry's key. Server keys come from a cache entry named "PinningKey", loaded
 * through the system API, and are used only when the secure-store value "PinKeySwitch" is
 * non-empty.
 */
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Pinning keys class
    /// </summary>
    internal sealed class PinningKeyProvider : PinningKeyProviderBase
    {
        private const string InboxKey = "Inbox";
        private const string LivePersonKey = "LivePerson";
        private readonly Lazy<ICacheService> securityService;
        private readonly Lazy<ISystemApi> systemApi;
        private readonly Lazy<IRemoteConfiguration> configurationService;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Task<Uri> blueKeyAuthority;
        private readonly Task<Uri> blueKeyApiBaseUrl;
        private readonly Task<Uri> documentStreamingUrl;

        public PinningKeyProvider(Lazy<ICacheService> securityService, Lazy<ISystemApi> systemApi, Lazy<IRemoteConfiguration> configurationService, Lazy<ISecureKeyStore> secureKeyStore)
        {
            this.securityService = securityService;
            this.systemApi = systemApi;
            this.configurationService = configurationService;
            // These tasks are started here, not awaited, so every later await reuses the same
            // lookup result.
            this.blueKeyAuthority = this.configurationService.Value.GetUriAsync(ConfigurationKeys.BlueKeyAuthority);
            this.blueKeyApiBaseUrl = this.configurationService.Value.GetUriAsync(ConfigurationKeys.BffApiBaseUrl);
            this.documentStreamingUrl = this.configurationService.Value.GetUriAsync(ConfigurationKeys.DocumentStreamingUrl);
            this.secureKeyStore = secureKeyStore;
        }

        /// <summary>
        /// Gets the pinning keys for bravavel end points and blue key end point
        /// </summary>
        /// <param name="securityScope">The Security Scope.
        /// </param>
        /// <returns>A Task describing the asynchronous operation.</returns>
        public async Task<string[]> GetPinningKeysAsync(SecurityScope securityScope)
        {
            switch (securityScope)
            {
                case SecurityScope.First:
                    return await this.configurationService.Value.GetStringArrayAsync(ConfigurationKeys.BravavelApiMPublicEndpointExpectedCertificates);
                case SecurityScope.Fifth:
                    return await this.configurationService.Value.GetStringArrayAsync(ConfigurationKeys.BlueKeyCertificates);
                case SecurityScope.Second:
                    return await Task.FromResult(Array.Empty<string>());
                case SecurityScope.Third:
                case SecurityScope.Fourth:
                    return await RetrievePinningKeysAsync(securityScope);
                // Second and any unlisted scope get an empty array.
                default:
                    return await Task.FromResult(Array.Empty<string>());
            }
        }

        /// <summary>
        /// The order of checks decides ties: the document streaming host wins over the authority
        /// host, which wins over the API base host. Any other host falls to Second.
        /// </summary>
        public async Task<SecurityScope> GetSecurityScopeForUriAsync(string host)
        {
            if ((await this.documentStreamingUrl).Host == host)
            {
                return SecurityScope.Fourth;
            }

            // The authority URI may be null, and then it simply does not match.
            if ((await this.blueKeyAuthority)?.Host == host)
            {
                return SecurityScope.Fifth;
            }

            return (await this.blueKeyApiBaseUrl).Host == host ? SecurityScope.First : SecurityScope.Second;
        }

        private async Task<string[]> RetrievePinningKeysAsync(SecurityScope securityScope)
        {
            var key = await this.RetrievePinKeysFromServerAsync();
            if (key?.PinningKeys == null)
            {
                return Array.Empty<string>();
            }

            return key.PinningKeys.Where(k => GetSecurityScopeFromConfiguration(k.Key) == securityScope).Select(p => p.Value).ToArray();
        }

        private static SecurityScope GetSecurityScopeFromConfiguration(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return SecurityScope.Second;
            }

            if (uri.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
            {
                return SecurityScope.Fourth;
            }

            if (uri.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
            {
                return SecurityScope.Third;
            }

            return SecurityScope.Second;
        }

        private async Task<SystemMetadata> RetrievePinKeysFromServerAsync()
        {
            // A null or empty switch marks the cached entry expired and yields no server keys, so
            // Third and Fourth get an empty array.
            var key = await this.secureKeyStore.Value.GetStringAsync("PinKeySwitch");
            if (string.IsNullOrEmpty(key))
            {
                await this.securityService.Value.SetExpiredAsync("PinningKey");
                return null;
            }

            // GetSystemMetadataAsync is passed to the cache as the loader for this entry.
            return await this.securityService.Value.GetAsync<SystemMetadata>("PinningKey", this.GetSystemMetadataAsync);
        }

        private async Task<SystemMetadata> GetSystemMetadataAsync()
        {
            // No caller token is passed through, so callers cannot cancel the metadata request.
            return await this.systemApi.Value.GetSystemMetadataAsync(CancellationToken.None);
        }
    }
}
