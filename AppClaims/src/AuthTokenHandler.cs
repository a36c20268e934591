using IdentityModel.OidcClient;
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Services.Authentication;

namespace App.Claims
{
    /// <summary>
    /// The DNS initial discovery call handler.
    /// </summary>
    /// <seealso cref="DelegatingHandler" />
    internal sealed class AuthTokenHandler : DelegatingHandler
    {
        private const string MediaTypeType = "application/json";
        /// <summary>
        /// Resolved through Lazy so the authentication service is created only on the first
        /// discovery call, not when the handler chain is built.
        /// </summary>
        private readonly Lazy<IAuthenticationService2> bravavelAuthenticationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthTokenHandler"/> class.
        /// </summary>
        /// <param name="bravavelAuthenticationService">The authentication service.</param>
        /// <param name="innerHandler">The inner handler.</param>
        public AuthTokenHandler(
                                Lazy<IAuthenticationService2> bravavelAuthenticationService,
                                HttpMessageHandler innerHandler)
                                : base(innerHandler)
        {
            this.bravavelAuthenticationService = bravavelAuthenticationService;
        }

        /// <summary>
        /// Sends an terms acceptance dns discovery initial request asynchronously.
        /// </summary>
        /// <param name="request">The HTTP request message to send.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>
        /// Returns <see cref="T:System.Threading.Tasks.Task`1" />. The task object representing the asynchronous operation.
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">
        /// The <paramref name="request" /> was null.
        /// </exception>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Only URIs containing "dns/requests" get a body; every other request passes through
            // unchanged. The match is a substring test on the whole absolute URI, query included.
            if (request.RequestUri.AbsoluteUri.Contains("dns/requests"))
            {
                BffApiTokenDetails arg = await this.bravavelAuthenticationService.Value.GetCurrentBffApiTokenDetailsAsync(cancellationToken).ConfigureAwait(false);
                // The token lookup may finish after cancellation, so this check stops the request
                // before its body is replaced.
                cancellationToken.ThrowIfCancellationRequested();
                // A null details object and an empty token are both treated as missing, and the
                // request is never sent.
                if (string.IsNullOrEmpty(arg?.IdToken))
                {
                    throw new TokenException(null, TokenException.IdTokenNotFoundExceptionMessage);
                }

                // The token is wrapped in quotes so the body is a JSON string literal; the token
                // is not escaped, so it must hold no quote or backslash. Any body already set is
                // replaced.
                var content = new StringContent($"\"{arg.IdToken}\"", Encoding.UTF8, AuthTokenHandler.MediaTypeType);
                request.Content = content;
            }

            var response = await base.SendAsync(request, cancellationToken);
            return response;
        }
    }
}
