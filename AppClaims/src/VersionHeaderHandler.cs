namespace App.Claims
{
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Handler that adds a versioned content header to each request.
    /// </summary>
    internal sealed class VersionHeaderHandler : DelegatingHandler
    {
        /// <summary>
        /// The format of the header value.
        /// </summary>
        private const string HeaderFormat = "{0};version={1}";

        /// <summary>
        /// The media type.
        /// </summary>
        private const string MediaType = "application/json";

        /// <summary>
        /// The API version.
        /// </summary>
        private const string ApiVersion = "4";

        /// <summary>
        /// The header value sent with each request.
        /// </summary>
        private readonly string headerValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionHeaderHandler"/> class.
        /// </summary>
        /// <param name="innerHandler">The inner handler.</param>
        public VersionHeaderHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
            // The header value is built once per handler and reused for every request, so any
            // change to the resource strings only takes effect for handlers created afterwards;
            // the format string receives two arguments.
            this.headerValue = string.Format(
                ResourceStrings.GetString(49011),
                ResourceStrings.GetString(49049),
                ResourceStrings.GetString(49070));
        }

        /// <summary>
        /// Adds the header and sends the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The response.</returns>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // TryAddWithoutValidation skips header-value parsing, so the composed value is sent as
            // built; if a header of that name is already present, the value is added to it rather
            // than replacing it, and the result is not checked.
            request.Headers.TryAddWithoutValidation(ResourceStrings.GetString(47231), this.headerValue);
            // The header is added before delegating so the inner handler sends it with the
            // request.
            return base.SendAsync(request, cancellationToken);
        }
    }
}
