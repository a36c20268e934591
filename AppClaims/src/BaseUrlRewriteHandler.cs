using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using MessageHandler = System.Net.Http.DelegatingHandler;

namespace App.Claims;

/// <summary>
/// Monitors bff_api calls and redirects to a different instance of bff_api if required.
/// </summary>
internal sealed class BaseUrlRewriteHandler : MessageHandler
{
    private readonly Lazy<IRemoteConfiguration> _configurationService;
    private readonly Lazy<ISharedMessenger> _sharedMessenger;
    /// <summary>
    /// Held by LoadConfigurationAsync while both addresses are read, so callers can wait on it
    /// until loading is done.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1);

    private string? _bffApiUrl;
    private string? _redirect_bffApiUrl;
    private bool _redirect;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="BaseUrlRewriteHandler"/> class.
    /// </summary>
    /// <param name="configurationService">Configuration service to get the Uri from</param>
    /// <param name="sharedMessenger">Shared message bus to subscribe to redirection messages</param>
    /// <param name="innerHandler">The inner handler</param>
    public BaseUrlRewriteHandler(
        Lazy<IRemoteConfiguration> configurationService,
        Lazy<ISharedMessenger> sharedMessenger,
        System.Net.Http.HttpMessageHandler? innerHandler)
        : base(innerHandler)
    {
        _configurationService = configurationService;

        // Load the configuration on a background thread so that it is available later.
        Task.Run(this.LoadConfigurationAsync).ConfigureAwait(false);

        // Track changes within the messaging bus.
        _sharedMessenger = sharedMessenger;
        // The toggle only flips the flag, so a message affects requests sent after it arrives.
        _sharedMessenger.Value.Register<FeatureToggleMessage>(
            this,
            (_, message) =>
                _redirect = message.Redirect);
    }

    /// <inheritdoc />
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Blocks while the configuration load holds the semaphore, so the addresses are read
        // before the comparison below.
        await this.EnsureLoadConfigurationAsync().ConfigureAwait(false);

        if (_redirect && this.IsBffApi(request))
        {
            request.RequestUri = this.GetRedirectedUri(request);
        }

        return await base.SendAsync(request, cancellationToken);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        // Unregisters so the messenger no longer calls back into a disposed handler.
        _sharedMessenger.Value.Unregister<FeatureToggleMessage>(this);
        base.Dispose(disposing);
    }

    private async Task LoadConfigurationAsync()
    {
        // Released in finally so a failing lookup never leaves senders waiting forever.
        await _semaphore.WaitAsync();
        try
        {
            var bffApiUrl = await _configurationService.Value.GetUriAsync(ConfigurationKeys.BffApiBaseUrl);
            // AbsoluteUri is the same form that IsBffApi and GetRedirectedUri compare against.
            _bffApiUrl = bffApiUrl.AbsoluteUri;

            var redirect_bffApiUrl = await _configurationService.Value.GetUriAsync(ConfigurationKeys.Redirect_BffApiBaseUrl);
            _redirect_bffApiUrl = redirect_bffApiUrl.AbsoluteUri;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private async Task EnsureLoadConfigurationAsync()
    {
        // Released at once: this only waits for the load to finish, it does not keep the lock.
        await _semaphore.WaitAsync();
        _semaphore.Release();
    }

    private bool IsBffApi(HttpRequestMessage httpRequest)
    {
        var absoluteUri = httpRequest.RequestUri?.AbsoluteUri;
        // This is a plain prefix test, so any address that begins with the base address counts,
        // including longer host names.
        return absoluteUri != null && _bffApiUrl != null && _redirect_bffApiUrl != null && absoluteUri.StartsWith(_bffApiUrl);
    }

    private Uri GetRedirectedUri(HttpRequestMessage httpRequest)
    {
        // Replace swaps every occurrence of the base address, not just the leading one, while
        // keeping the path and query.
        return new Uri(httpRequest.RequestUri!.AbsoluteUri.Replace(_bffApiUrl!, _redirect_bffApiUrl!));
    }
}
