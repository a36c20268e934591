/*
 * Stamps each outgoing request that passes through this handler with the app version, then
 * forwards it to the inner handler.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class ClientVersionHandler : DelegatingHandler
    {
        private const string ClientVersionHeaderName = "X-Client-Version";
        private readonly string appVersion;

        public ClientVersionHandler(Lazy<IDeviceService> deviceService, HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
            // Reading Value forces the lazy device service at construction, so the version is
            // fetched once and reused for every request.
            appVersion = deviceService.Value.AppVersion;
        }

        protected override Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // A header the caller has already set is kept; Headers.Add would otherwise append a
            // second value to it.
            if (!request.Headers.Contains(StringTable3.Get(56897)))
            {
                request.Headers.Add(StringTable3.Get(56897), appVersion);
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
