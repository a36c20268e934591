/*
 * Turns calls on the IAzureFindProviderApi interface into HTTP requests through Refit. Each method
 * packs its parameters into an object array and asks requestBuilder for the request function that
 * matches the method name and exact parameter types. It then runs that function against Client and
 * casts the object it returns back to the task type the interface declares. The class holds no
 * state besides the HttpClient and builder given to its constructor, so calls are independent and
 * need no set order. Each operation appears twice, as a public method and as an explicit interface
 * implementation with an identical body.
 */
#pragma warning disable

namespace Refit.Implementation
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Refit;
    #nullable disable

    internal static partial class GeneratedAppClaims
    {
        /// <summary>
        /// The class is private and nested, so outside GeneratedAppClaims it can only be reached
        /// through IAzureFindProviderApi or IExternalApiInterface. Calls made through those
        /// interfaces land on the explicit implementations below, not on the public methods. The
        /// attributes keep it out of coverage reports, make the debugger step over it and hide it
        /// from editor completion.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIAzureFindProviderApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzureFindProviderApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IExternalApiInterface
        {
            /// <summary>
            /// Maps an interface method name and parameter type list to a function that sends the
            /// request. It is set once in the constructor and never replaced. If it was passed as
            /// null, the first call on any method throws a NullReferenceException.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIAzureFindProviderApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                // Client is the HttpClient that every request function runs against, so its base
                // address and default headers apply to all calls from this instance.
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.AddressResponse> GetByPostCodeAsync(string postCodeEscaped, CancellationToken token)
            {
                // Order matters here. The request function reads arguments by position, so
                // postCodeEscaped must sit where typeof(string) sits in the type list, with the
                // token last. Refit uses a CancellationToken argument to cancel the send rather
                // than writing it into the request.
                var arguments = new object[] { postCodeEscaped, token };
                // The lookup key is the method name plus the exact parameter types, and a key that
                // matches no interface method fails before any request is sent. The function
                // returns object, so the cast must name Task<AddressResponse>, the type the
                // interface declares. Task<T> types with a different T do not convert, and the
                // cast would throw InvalidCastException.
                return (Task<global::App.Claims.AddressResponse>)requestBuilder.BuildRestResultFuncForMethod("GetByPostCodeAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.AddressResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzureFindProviderApi.GetByPostCodeAsync(string postCodeEscaped, CancellationToken token)
            {
                // This body matches the public GetByPostCodeAsync, and it is the copy interface
                // callers reach. Any change to the request must be made in both copies to keep
                // them alike.
                var arguments = new object[] { postCodeEscaped, token };
                return (Task<global::App.Claims.AddressResponse>)requestBuilder.BuildRestResultFuncForMethod("GetByPostCodeAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.AddressResponse> GetBySuburbNameAsync(string suburbEscaped, CancellationToken token)
            {
                // Built the same way as the postcode lookup but keyed on GetBySuburbNameAsync. The
                // same (string, CancellationToken) type list picks a different interface method by
                // name alone.
                var arguments = new object[] { suburbEscaped, token };
                return (Task<global::App.Claims.AddressResponse>)requestBuilder.BuildRestResultFuncForMethod("GetBySuburbNameAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.AddressResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzureFindProviderApi.GetBySuburbNameAsync(string suburbEscaped, CancellationToken token)
            {
                var arguments = new object[] { suburbEscaped, token };
                return (Task<global::App.Claims.AddressResponse>)requestBuilder.BuildRestResultFuncForMethod("GetBySuburbNameAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.GapCoverProviderResponse> GetDoctorsByLocationAsync(double longitude, double latitude, double radius, CancellationToken token)
            {
                // There are three doubles, then the token, and the type list uses typeof(double)
                // three times. Swapping longitude and latitude in this array would not fail the
                // lookup, but it would send each value in the other's place.
                var arguments = new object[] { longitude, latitude, radius, token };
                return (Task<global::App.Claims.GapCoverProviderResponse>)requestBuilder.BuildRestResultFuncForMethod("GetDoctorsByLocationAsync", new Type[] { typeof(double), typeof(double), typeof(double), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.GapCoverProviderResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzureFindProviderApi.GetDoctorsByLocationAsync(double longitude, double latitude, double radius, CancellationToken token)
            {
                // Explicit copy of the location search; its argument order must stay identical to
                // the public method above.
                var arguments = new object[] { longitude, latitude, radius, token };
                return (Task<global::App.Claims.GapCoverProviderResponse>)requestBuilder.BuildRestResultFuncForMethod("GetDoctorsByLocationAsync", new Type[] { typeof(double), typeof(double), typeof(double), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.GapCoverProviderResponse> GetNearestDoctorsAsync(double longitude, double latitude, int count, CancellationToken token)
            {
                // Differs from GetDoctorsByLocationAsync only in the third value, an int count
                // instead of a double radius. The type list must therefore say typeof(int) in
                // third place to match the interface declaration.
                var arguments = new object[] { longitude, latitude, count, token };
                return (Task<global::App.Claims.GapCoverProviderResponse>)requestBuilder.BuildRestResultFuncForMethod("GetNearestDoctorsAsync", new Type[] { typeof(double), typeof(double), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.GapCoverProviderResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzureFindProviderApi.GetNearestDoctorsAsync(double longitude, double latitude, int count, CancellationToken token)
            {
                var arguments = new object[] { longitude, latitude, count, token };
                return (Task<global::App.Claims.GapCoverProviderResponse>)requestBuilder.BuildRestResultFuncForMethod("GetNearestDoctorsAsync", new Type[] { typeof(double), typeof(double), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.GeometryShapeResponse> GetSuburbBoundariesAsync(string suburbId, CancellationToken token)
            {
                // This is the only member here that returns GeometryShapeResponse, and the cast on
                // the next line must stay in step with that declared type.
                var arguments = new object[] { suburbId, token };
                return (Task<global::App.Claims.GeometryShapeResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSuburbBoundariesAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.GeometryShapeResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzureFindProviderApi.GetSuburbBoundariesAsync(string suburbId, CancellationToken token)
            {
                var arguments = new object[] { suburbId, token };
                return (Task<global::App.Claims.GeometryShapeResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSuburbBoundariesAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ProviderLocationResponse> GetNearestBranchAsync(double longitude, double latitude, CancellationToken token)
            {
                // Sends only the two coordinates and the token, with no count or radius, and its
                // result is cast to ProviderLocationResponse.
                var arguments = new object[] { longitude, latitude, token };
                return (Task<global::App.Claims.ProviderLocationResponse>)requestBuilder.BuildRestResultFuncForMethod("GetNearestBranchAsync", new Type[] { typeof(double), typeof(double), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ProviderLocationResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzureFindProviderApi.GetNearestBranchAsync(double longitude, double latitude, CancellationToken token)
            {
                var arguments = new object[] { longitude, latitude, token };
                return (Task<global::App.Claims.ProviderLocationResponse>)requestBuilder.BuildRestResultFuncForMethod("GetNearestBranchAsync", new Type[] { typeof(double), typeof(double), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
