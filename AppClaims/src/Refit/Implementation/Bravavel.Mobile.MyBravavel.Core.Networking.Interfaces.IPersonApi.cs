/*
 * Reads and changes a person's communication, SMS, card and tracking preferences through Refit.
 * Each call boxes personId and any request object with the token, resolves the request function on
 * requestBuilder from its name and parameter types, runs it on Client and casts the result. The
 * three SMS calls share the (long, CancellationToken) type list and the bool? result, so only the
 * name string separates getting, setting and removing the SMS preference. Updates that return a
 * plain Task report only completion or failure.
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
        /// Private nested class, reachable only through IPersonApi or IBffApiClientInterface from
        /// outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIPersonApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPersonApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor and used by every preference call.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIPersonApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.CommunicationPreferences> GetAllCommsPrefForPersonAsync(long personId, CancellationToken token)
            {
                // Returns CommunicationPreferences for personId.
                var arguments = new object[] { personId, token };
                return (Task<global::App.Claims.CommunicationPreferences>)requestBuilder.BuildRestResultFuncForMethod("GetAllCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CommunicationPreferences> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPersonApi.GetAllCommsPrefForPersonAsync(long personId, CancellationToken token)
            {
                // Interface copy of the preferences read.
                var arguments = new object[] { personId, token };
                return (Task<global::App.Claims.CommunicationPreferences>)requestBuilder.BuildRestResultFuncForMethod("GetAllCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.CommunicationPreferences> SubmitCommsPrefForPersonAsync(long personId, global::App.Claims.CommunicationPreferences request, CancellationToken token)
            {
                // Sends a CommunicationPreferences object after personId and reads back a new
                // object of the same type, separate from the one passed in.
                var arguments = new object[] { personId, request, token };
                return (Task<global::App.Claims.CommunicationPreferences>)requestBuilder.BuildRestResultFuncForMethod("SubmitCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(global::App.Claims.CommunicationPreferences), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CommunicationPreferences> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPersonApi.SubmitCommsPrefForPersonAsync(long personId, global::App.Claims.CommunicationPreferences request, CancellationToken token)
            {
                // Interface copy of the preferences submit.
                var arguments = new object[] { personId, request, token };
                return (Task<global::App.Claims.CommunicationPreferences>)requestBuilder.BuildRestResultFuncForMethod("SubmitCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(global::App.Claims.CommunicationPreferences), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<bool?> GetSmsCommsPrefForPersonAsync(long personId, CancellationToken token)
            {
                // The result is bool?, and the cast must keep the nullable type, because
                // Task<bool> would throw InvalidCastException.
                var arguments = new object[] { personId, token };
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("GetSmsCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool?> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPersonApi.GetSmsCommsPrefForPersonAsync(long personId, CancellationToken token)
            {
                // Interface copy of the SMS preference read.
                var arguments = new object[] { personId, token };
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("GetSmsCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<bool?> SetSmsCommsPrefForPersonAsync(long personId, CancellationToken token)
            {
                // The SMS set call takes no preference value, only personId, and has the same
                // types and result as the get and remove calls.
                var arguments = new object[] { personId, token };
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("SetSmsCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool?> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPersonApi.SetSmsCommsPrefForPersonAsync(long personId, CancellationToken token)
            {
                // Interface copy of the SMS set call.
                var arguments = new object[] { personId, token };
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("SetSmsCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<bool?> RemoveSmsCommsPrefForPersonAsync(long personId, CancellationToken token)
            {
                // The remove call is the third SMS call with the identical type list, and only its
                // name key distinguishes it.
                var arguments = new object[] { personId, token };
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("RemoveSmsCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool?> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPersonApi.RemoveSmsCommsPrefForPersonAsync(long personId, CancellationToken token)
            {
                // Interface copy of the SMS remove call.
                var arguments = new object[] { personId, token };
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("RemoveSmsCommsPrefForPersonAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person.CardPreference?> GetCardPreferencesAsync(long personId, CancellationToken token)
            {
                // The CardPreference? result type comes from the Models.Person namespace, and the
                // cast must match it exactly, including the question mark.
                var arguments = new object[] { personId, token };
                return (Task<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person.CardPreference?>)requestBuilder.BuildRestResultFuncForMethod("GetCardPreferencesAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person.CardPreference?> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPersonApi.GetCardPreferencesAsync(long personId, CancellationToken token)
            {
                // Interface copy of the card preference read.
                var arguments = new object[] { personId, token };
                return (Task<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person.CardPreference?>)requestBuilder.BuildRestResultFuncForMethod("GetCardPreferencesAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task UpdateCardPreferencesAsync(long personId, global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person.CardPreference cardType, CancellationToken token)
            {
                // Sends the CardPreference as cardType in the middle slot and returns a plain
                // Task.
                var arguments = new object[] { personId, cardType, token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("UpdateCardPreferencesAsync", new Type[] { typeof(long), typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person.CardPreference), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPersonApi.UpdateCardPreferencesAsync(long personId, global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person.CardPreference cardType, CancellationToken token)
            {
                // Interface copy of the card preference update.
                var arguments = new object[] { personId, cardType, token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("UpdateCardPreferencesAsync", new Type[] { typeof(long), typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person.CardPreference), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task SetMobileDoNotTrackAsync(long personId, global::App.Claims.MarketingConsent request, CancellationToken token)
            {
                // Sends a MarketingConsent object after personId and returns a plain Task.
                var arguments = new object[] { personId, request, token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("SetMobileDoNotTrackAsync", new Type[] { typeof(long), typeof(global::App.Claims.MarketingConsent), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPersonApi.SetMobileDoNotTrackAsync(long personId, global::App.Claims.MarketingConsent request, CancellationToken token)
            {
                // Interface copy of the tracking preference call.
                var arguments = new object[] { personId, request, token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("SetMobileDoNotTrackAsync", new Type[] { typeof(long), typeof(global::App.Claims.MarketingConsent), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
