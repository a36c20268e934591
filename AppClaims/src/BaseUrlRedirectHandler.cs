/*
 * Rewrites outgoing request addresses from one configured backend base address to a redirect base
 * address while a flag received through the messenger is on. The constructor starts a background
 * load of both addresses under a one-slot semaphore. Each send first waits until that slot is
 * free, so requests made while the load holds it wait for the addresses. Disposal ends the
 * messenger registration.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    internal sealed class BaseUrlRedirectHandler : DelegatingHandler
    {
        /// <summary>
        /// Starts with one free slot. The loading task holds it until both addresses are stored,
        /// and WaitForInitializationAsync waits on it.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new(1);
        private readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<IMessenger> messenger;

        private string? configuredUri;
#pragma warning disable IDE0044
        private string? overriddenUri;
#pragma warning restore IDE0044

        /// <summary>
        /// Set only by FlagWrapper messages and false until the first one arrives, so until then
        /// requests pass unchanged.
        /// </summary>
        private bool shouldUseOverriddenHostname;

        public BaseUrlRedirectHandler(
            Lazy<IConfigurationService> configurationService,
            Lazy<IMessenger> messenger,
            HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
            this.configurationService = configurationService;
            this.messenger = messenger;

            // This task is not awaited. SendAsync sees the loaded values through the semaphore
            // instead.
            Task.Run(async () =>
            {
                await semaphore.WaitAsync();
                try
                {
                    Uri configUri = await configurationService.Value.GetUriAsync(ConfigurationKeys.BffApiBaseUrl);
                    Uri uri = await configurationService.Value.GetUriAsync(ConfigurationKeys.Redirect_BffApiBaseUrl);

                    // Both are kept in AbsoluteUri form, the same form that IsBffResource compares
                    // and GetOverriddenUri replaces.
                    this.configuredUri = configUri.AbsoluteUri;
                    this.overriddenUri = uri.AbsoluteUri;
                }
                finally
                {
                    semaphore.Release();
                }
            }).ConfigureAwait(false);

            // The registration is keyed on this instance, and Dispose removes it.
            messenger.Value.Register<FlagWrapper>(this, this.UpdateUseOverriddenHostname);
        }

        protected override async Task<HttpResponseMessage> SendAsync(
              HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await this.WaitForInitializationAsync().ConfigureAwait(false);

            if (this.shouldUseOverriddenHostname)
            {
                if (this.IsBffResource(request))
                {
                    // With configured base A/ and redirect base B/, a request for A/claims/1 is
                    // sent to B/claims/1.
                    request.RequestUri = this.GetOverriddenUri(request);
                }
            }

            return await base.SendAsync(request, cancellationToken);
        }

        protected override void Dispose(bool disposing)
        {
            messenger.Value.Unregister<FlagWrapper>(this);
            base.Dispose(disposing);
        }

        private async Task WaitForInitializationAsync()
        {
            // Taking and at once releasing the slot only waits for the current holder, leaving it
            // free so concurrent requests do not block each other.
            await semaphore.WaitAsync();
            semaphore.Release();
        }

        private bool IsBffResource(HttpRequestMessage httpRequest)
        {
            // A request with no address, or sent when the base addresses could not be loaded,
            // is never treated as a backend request.
            string? uri = httpRequest.RequestUri?.AbsoluteUri;
            if (uri is null || this.configuredUri is null)
            {
                return false;
            }

            // A prefix match on the full absolute address, so scheme, host and base path must all
            // match.
            return uri.StartsWith(this.configuredUri!);
        }

        private Uri GetOverriddenUri(HttpRequestMessage httpRequest)
        {
            string? resourceUri = httpRequest.RequestUri?.AbsoluteUri;

            // Called only after IsBffResource has confirmed that the address starts with the
            // configured base, so both values are non-null here.
            return new Uri(
                resourceUri!.Replace(
                    this.configuredUri!,
                    this.overriddenUri!));
        }

        /// <summary>
        /// Messenger callback; the recipient argument is this instance and is not needed.
        /// </summary>
        private void UpdateUseOverriddenHostname(object recipient, FlagWrapper message)
        {
            this.shouldUseOverriddenHostname = message.Flag;
        }
    }
}
