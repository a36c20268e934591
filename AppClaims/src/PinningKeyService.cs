/*
 * Maps a request host to a security scope and supplies the certificate pinning keys for that
 * scope. Host lookup compares the host against three configured URIs, and any host that matches
 * none of them falls to Second. Keys for First and Fifth come straight from configuration arrays,
 * and Second gets none. Keys for Third and Fourth are filtered out of cached system metadata by
 * key prefix. That metadata is read only while a stored string is non-empty.
 */
using System.Linq;

namespace App.Claims;

internal sealed class PinningKeyService : IPinningService
{
    private const string InboxPrefix = "Inbox";
    private const string LivePersonPrefix = "LivePerson";

    private readonly System.Lazy<ICacheService2> cacheService;
    private readonly System.Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi> systemApi;
    private readonly System.Lazy<IConfigurationService> configurationService;
    private readonly System.Lazy<IStorageService> storageService;
    /// <summary>
    /// These URI tasks are requested once in the constructor and awaited on every host lookup, so
    /// configuration is queried once per instance.
    /// </summary>
    private readonly System.Threading.Tasks.Task<System.Uri> apiBaseUri;
    private readonly System.Threading.Tasks.Task<System.Uri> documentStreamingUri;
    private readonly System.Threading.Tasks.Task<System.Uri> blueKeyAuthorityUri;

    public PinningKeyService(
        System.Lazy<ICacheService2> cacheService,
        System.Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi> systemApi,
        System.Lazy<IConfigurationService> configurationService,
        System.Lazy<IStorageService> storageService)
    {
        this.cacheService = cacheService;
        this.systemApi = systemApi;
        this.configurationService = configurationService;
        this.storageService = storageService;
        this.apiBaseUri = this.configurationService.Value.GetUriAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.BffApiBaseUrl);
        this.documentStreamingUri = this.configurationService.Value.GetUriAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.DocumentStreamingUrl);
        this.blueKeyAuthorityUri = this.configurationService.Value.GetUriAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.BlueKeyAuthority);
    }

    public async global::System.Threading.Tasks.Task<string[]> GetPinningKeysAsync(SecurityScope scope)
    {
        // Scopes not named in the switch fall through to the empty array, the same result as
        // Second.
        switch (scope)
        {
            case SecurityScope.First:
                return await this.configurationService.Value.GetStringArrayAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.BravavelApiMPublicEndpointExpectedCertificates);
            case SecurityScope.Fifth:
                return await this.configurationService.Value.GetStringArrayAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.BlueKeyCertificates);
            case SecurityScope.Second:
                return global::System.Array.Empty<string>();
            case SecurityScope.Fourth:
            case SecurityScope.Third:
                // Third and Fourth share the metadata path, and the scope is passed on so only
                // keys mapping to it are kept.
                return await this.GetScopedPinningKeysAsync(scope);
        }

        return global::System.Array.Empty<string>();
    }

    public async global::System.Threading.Tasks.Task<SecurityScope> GetSecurityScopeForUriAsync(string host)
    {
        // The order of the checks decides ties. If two configured URIs share a host, Fourth wins
        // over Fifth, and both win over First.
        if ((await this.documentStreamingUri).Host == host)
        {
            return SecurityScope.Fourth;
        }

        // Only this URI is null-checked, so a missing value simply skips the Fifth test.
        if ((await this.blueKeyAuthorityUri)?.Host == host)
        {
            return SecurityScope.Fifth;
        }

        // A host matching no configured URI gets Second, which has no pinning keys.
        return (await this.apiBaseUri).Host == host
            ? SecurityScope.First
            : SecurityScope.Second;
    }

    private async global::System.Threading.Tasks.Task<string[]> GetScopedPinningKeysAsync(SecurityScope scope)
    {
        PinningConfiguration? configuration = await this.GetCachedMetadataAsync();

        // A missing configuration or a null key dictionary yields an empty array rather than an
        // error.
        if (configuration?.PinningKeys == null)
        {
            return global::System.Array.Empty<string>();
        }

        // Dictionary keys only pick the scope, and the values are what get returned. For example,
        // a key starting with the first prefix tested below is returned only for Fourth.
        return configuration.PinningKeys.Where(entry => PinningKeyService.GetSecurityScopeForKey(entry.Key) == scope).Select(entry => entry.Value).ToArray();
    }

    private async global::System.Threading.Tasks.Task<PinningConfiguration?> GetCachedMetadataAsync()
    {
        // An empty or missing stored string expires the cached entry and returns null, so Third
        // and Fourth then get no keys.
        if (string.IsNullOrEmpty(await this.storageService.Value.GetStringAsync(StringTable3.Get(38500))))
        {
            await this.cacheService.Value.SetExpiredAsync(StringTable3.Get(38464));
            return null;
        }

        // The cache is given the system API fetch as the source for this entry.
        return await this.cacheService.Value.GetAsync<PinningConfiguration>(StringTable3.Get(38464), this.FetchSystemMetadataAsync);
    }

    private async global::System.Threading.Tasks.Task<PinningConfiguration?> FetchSystemMetadataAsync()
    {
        // The fetch cannot be cancelled.
        return await this.systemApi.Value.GetSystemMetadataAsync(global::System.Threading.CancellationToken.None);
    }

    private static SecurityScope GetSecurityScopeForKey(string? key)
    {
        // A null or empty key maps to Second and so is never returned for Third or Fourth.
        if (string.IsNullOrEmpty(key))
        {
            return SecurityScope.Second;
        }

        // Both prefix tests ignore case. Because this test runs first, a key that also starts with
        // the second prefix still maps to Fourth.
        if (key.StartsWith(StringTable3.Get(38549), global::System.StringComparison.InvariantCultureIgnoreCase))
        {
            return SecurityScope.Fourth;
        }

        // Keys matching neither prefix map to Second, and only keys starting with the second
        // prefix reach Third.
        if (!key.StartsWith(StringTable3.Get(38511), global::System.StringComparison.InvariantCultureIgnoreCase))
        {
            return SecurityScope.Second;
        }

        return SecurityScope.Third;
    }
}
