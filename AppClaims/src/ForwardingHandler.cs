/*
 * Passes each request unchanged to the inner handler and returns its response, adding nothing of
 * its own to the handler chain.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class ForwardingHandler : DelegatingHandler
    {
        public ForwardingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(
              HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
