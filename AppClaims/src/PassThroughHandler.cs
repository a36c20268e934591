using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MessageHandler = System.Net.Http.DelegatingHandler;

namespace App.Claims
{
    /// <summary>
    /// Handler that passes requests on to the inner handler.
    /// </summary>
    internal sealed class PassThroughHandler : MessageHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PassThroughHandler"/> class.
        /// </summary>
        /// <param name="innerHandler">Handler</param>
        public PassThroughHandler(System.Net.Http.HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        /// <inheritdoc />
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Adds no behaviour. The request and the cancellation token reach the inner handler as
            // they are, and its response comes back to the caller unchanged.
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
