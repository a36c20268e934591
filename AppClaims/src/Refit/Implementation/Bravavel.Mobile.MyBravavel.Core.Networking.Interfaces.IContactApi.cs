/*
 * Sends reads and changes of a person's contact details through Refit. Each call boxes its
 * arguments, looks up the request function for its method name and parameter types on
 * requestBuilder, runs it against Client and casts the result. Reads return ContactInfo, while the
 * phone, email and address updates send a personId together with a request object.
 * DeleteContactAsync and a feedback post complete the set. No state is kept besides the client and
 * builder, and each operation has a public and an explicit interface body that must stay alike.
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
        /// Private nested class, reachable only through IContactApi or IBffApiClientInterface from
        /// outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIContactApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once by the constructor; every method depends on it to find its request
            /// function.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIContactApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            /// <summary>
            /// Every contact call goes out through this client and its configured base address.
            /// </summary>
            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.ContactInfo> GetAllInfoForPersonAsync(long personId, CancellationToken token)
            {
                // personId is boxed ahead of the token, in the same order as the interface
                // parameters.
                var arguments = new object[] { personId, token };
                // The lookup key is (long, CancellationToken). The result is ContactInfo.
                return (Task<global::App.Claims.ContactInfo>)requestBuilder.BuildRestResultFuncForMethod("GetAllInfoForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ContactInfo> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi.GetAllInfoForPersonAsync(long personId, CancellationToken token)
            {
                // Interface copy of GetAllInfoForPersonAsync, with the same key and result type.
                var arguments = new object[] { personId, token };
                return (Task<global::App.Claims.ContactInfo>)requestBuilder.BuildRestResultFuncForMethod("GetAllInfoForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ContactResponse> SubmitPhoneNumberRequestAsync(long personId, global::App.Claims.PhoneNumber2 request, CancellationToken token)
            {
                // personId comes before the PhoneNumber2 request object. The request function maps
                // arguments by position, so their order in this array must match the type list.
                var arguments = new object[] { personId, request, token };
                return (Task<global::App.Claims.ContactResponse>)requestBuilder.BuildRestResultFuncForMethod("SubmitPhoneNumberRequestAsync", new Type[] { typeof(long), typeof(global::App.Claims.PhoneNumber2), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ContactResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi.SubmitPhoneNumberRequestAsync(long personId, global::App.Claims.PhoneNumber2 request, CancellationToken token)
            {
                // Interface copy of the phone update.
                var arguments = new object[] { personId, request, token };
                return (Task<global::App.Claims.ContactResponse>)requestBuilder.BuildRestResultFuncForMethod("SubmitPhoneNumberRequestAsync", new Type[] { typeof(long), typeof(global::App.Claims.PhoneNumber2), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ContactResponse> SubmitEmailAddressRequestAsync(long personId, global::App.Claims.EmailAddress2 request, CancellationToken token)
            {
                // Same shape as the phone update, with EmailAddress2 in the middle slot. Both
                // return ContactResponse, so only the name and that middle type tell them apart.
                var arguments = new object[] { personId, request, token };
                return (Task<global::App.Claims.ContactResponse>)requestBuilder.BuildRestResultFuncForMethod("SubmitEmailAddressRequestAsync", new Type[] { typeof(long), typeof(global::App.Claims.EmailAddress2), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ContactResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi.SubmitEmailAddressRequestAsync(long personId, global::App.Claims.EmailAddress2 request, CancellationToken token)
            {
                // Interface copy of the email update.
                var arguments = new object[] { personId, request, token };
                return (Task<global::App.Claims.ContactResponse>)requestBuilder.BuildRestResultFuncForMethod("SubmitEmailAddressRequestAsync", new Type[] { typeof(long), typeof(global::App.Claims.EmailAddress2), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ContactConfirmations> ChangeAddressesByPersonidAndAddressesAsync(long personId, global::App.Claims.AddressDetails addresses, CancellationToken token)
            {
                // The address change sends an AddressDetails object and yields
                // ContactConfirmations, whereas the phone and email updates yield ContactResponse.
                var arguments = new object[] { personId, addresses, token };
                return (Task<global::App.Claims.ContactConfirmations>)requestBuilder.BuildRestResultFuncForMethod("ChangeAddressesByPersonidAndAddressesAsync", new Type[] { typeof(long), typeof(global::App.Claims.AddressDetails), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ContactConfirmations> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi.ChangeAddressesByPersonidAndAddressesAsync(long personId, global::App.Claims.AddressDetails addresses, CancellationToken token)
            {
                // Interface copy of the address change.
                var arguments = new object[] { personId, addresses, token };
                return (Task<global::App.Claims.ContactConfirmations>)requestBuilder.BuildRestResultFuncForMethod("ChangeAddressesByPersonidAndAddressesAsync", new Type[] { typeof(long), typeof(global::App.Claims.AddressDetails), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task DeleteContactAsync(long contactId, CancellationToken token)
            {
                // Takes contactId rather than personId. The result is a plain Task, so the caller
                // sees only completion or failure and no response body.
                var arguments = new object[] { contactId, token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("DeleteContactAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi.DeleteContactAsync(long contactId, CancellationToken token)
            {
                // Interface copy; the cast is to non-generic Task, matching the declaration.
                var arguments = new object[] { contactId, token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("DeleteContactAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.OperationResult3> CreateFeedbackAsync(global::App.Claims.FeedbackReport request, CancellationToken token)
            {
                // The feedback post sends a FeedbackReport with no personId and reads back an
                // OperationResult3.
                var arguments = new object[] { request, token };
                return (Task<global::App.Claims.OperationResult3>)requestBuilder.BuildRestResultFuncForMethod("CreateFeedbackAsync", new Type[] { typeof(global::App.Claims.FeedbackReport), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.OperationResult3> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi.CreateFeedbackAsync(global::App.Claims.FeedbackReport request, CancellationToken token)
            {
                // Interface copy of the feedback post.
                var arguments = new object[] { request, token };
                return (Task<global::App.Claims.OperationResult3>)requestBuilder.BuildRestResultFuncForMethod("CreateFeedbackAsync", new Type[] { typeof(global::App.Claims.FeedbackReport), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
