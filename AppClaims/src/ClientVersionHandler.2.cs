using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// The bff API HTTP message user app version call handler.
    /// </summary>
    /// <seealso cref="DelegatingHandler" />
    internal sealed class ClientVersionHandler : DelegatingHandler
    {
        private const string ClientHeaderKey = "X-Client-Version";

        private readonly string bffApiUserApplicationVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientVersionHandler" /> class.
        /// </summary>
        /// <param name="versionInformationProvider">The version information provider.</param>
        /// <param name="innerHandler">The inner handler.</param>
        public ClientVersionHandler(
           Lazy<IDeviceCapabilities> versionInformationProvider,
           HttpMessageHandler innerHandler)
           : base(innerHandler)
        {
            // The version is read once here, so every request from this handler carries the
            // version known at construction.
            this.bffApiUserApplicationVersion = versionInformationProvider.Value.AppVersion;
        }

        /// <summary>
        /// Sends an HTTP request as an asynchronous operation.
        /// </summary>
        /// <param name="request">The HTTP request message to send.</param>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        /// <returns>
        /// Returns <see cref="Task{TResult}" />. The task object representing the asynchronous operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="request" /> was null.</exception>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A header already set by the caller is kept; without this check Add would append a
            // second value.
            bool containsKey = request.Headers.Contains(ClientHeaderKey);
            if (!containsKey)
            {
                request.Headers.Add(ClientHeaderKey, this.bffApiUserApplicationVersion);
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
