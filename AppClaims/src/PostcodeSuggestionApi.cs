/*
 * Defines the address record carried in address lookup responses, plus an HTTP pipeline handler
 * that puts a fixed versioned header on outgoing requests. AddressRecord is a plain mutable holder
 * whose properties read and write their backing fields directly. AddressResponse binds the generic
 * collection response to that record type. VersionHeaderHandler wraps an inner handler, builds its
 * header value once at construction, and adds it to each request before passing the request down
 * the chain.
 */
namespace App.Claims
{

    public sealed class AddressRecord
    {
        private string id;
        private string state;
        private string postcode;
        private string localityName;
        /// <summary>
        /// Point for the locality; the setter accepts any value without checks.
        /// </summary>
        private GeoPoint2 locationPoint;

        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public string State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }
        public string Postcode
        {
            get
            {
                return postcode;
            }
            set
            {
                postcode = value;
            }
        }
        public string LocalityName
        {
            get
            {
                return localityName;
            }
            set
            {
                localityName = value;
            }
        }
        public GeoPoint2 LocationPoint
        {
            get
            {
                return locationPoint;
            }
            set
            {
                locationPoint = value;
            }
        }
    }

    internal sealed class AddressResponse : CollectionResponse<AddressRecord>
    {
        public AddressResponse()
        {
        }
    }

    internal sealed class VersionHeaderHandler : System.Net.Http.DelegatingHandler
    {
        private const string HeaderValueFormat = "{0};version={1}";
        private const string JsonMediaType = "application/json";
        private const string ApiVersion = "4";
        private readonly string headerValue;

        /// <summary>
        /// The header value is formatted once here, so every request sent through this handler
        /// reuses the same string.
        /// </summary>
        public VersionHeaderHandler(System.Net.Http.HttpMessageHandler innerHandler) : base(innerHandler)
        {
            headerValue = string.Format(StringTable3.Get(53800), StringTable3.Get(54603), StringTable3.Get(54618));
        }

        protected override System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            // The header is added without validating its format, so the preformatted value goes
            // out as it stands; the request then continues to the inner handler.
            request.Headers.TryAddWithoutValidation(StringTable3.Get(54616), headerValue);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
