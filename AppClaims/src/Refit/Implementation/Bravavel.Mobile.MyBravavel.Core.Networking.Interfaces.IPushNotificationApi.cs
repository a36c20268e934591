/*
 * Registers, refreshes and unregisters a device's push handle, reports status, and checks
 * liveness, all through Refit. Each call boxes its arguments, resolves the request function on
 * requestBuilder by method name and parameter types, runs it on Client and casts the result. The
 * registration-style calls all send memberNumber, suffix and a request object and yield a bool.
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
        /// Private nested class, reachable only through IPushNotificationApi or
        /// IBffApiClientInterface from outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIPushNotificationApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPushNotificationApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor and used by every push call.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIPushNotificationApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            /// <summary>
            /// All push calls go out through this client.
            /// </summary>
            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task IsAliveAsync()
            {
                // IsAliveAsync takes nothing, not even a token. The argument array and type list
                // are both empty, and the caller has no way to cancel the call.
                var arguments = new object[] {  };
                // An empty type list selects the parameterless interface method, and the plain
                // Task reports only completion or failure.
                return (Task)requestBuilder.BuildRestResultFuncForMethod("IsAliveAsync", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            Task global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPushNotificationApi.IsAliveAsync()
            {
                // Interface copy of the liveness check, also with empty arrays.
                var arguments = new object[] {  };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("IsAliveAsync", new Type[] {  })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<bool> RegisterDevicePnsHandleAsync(long memberNumber, int suffix, global::App.Claims.DeviceRegistration request, CancellationToken token)
            {
                // Registration sends a DeviceRegistration third. The four registration-style calls
                // differ only in that request type and the name key.
                var arguments = new object[] { memberNumber, suffix, request, token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("RegisterDevicePnsHandleAsync", new Type[] { typeof(long), typeof(int), typeof(global::App.Claims.DeviceRegistration), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPushNotificationApi.RegisterDevicePnsHandleAsync(long memberNumber, int suffix, global::App.Claims.DeviceRegistration request, CancellationToken token)
            {
                // Interface copy of the registration call.
                var arguments = new object[] { memberNumber, suffix, request, token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("RegisterDevicePnsHandleAsync", new Type[] { typeof(long), typeof(int), typeof(global::App.Claims.DeviceRegistration), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<bool> UpdateDateForPnsHandleAsync(long memberNumber, int suffix, global::App.Claims.PushRegistration request, CancellationToken token)
            {
                // The update call uses PushRegistration as its request type.
                var arguments = new object[] { memberNumber, suffix, request, token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("UpdateDateForPnsHandleAsync", new Type[] { typeof(long), typeof(int), typeof(global::App.Claims.PushRegistration), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPushNotificationApi.UpdateDateForPnsHandleAsync(long memberNumber, int suffix, global::App.Claims.PushRegistration request, CancellationToken token)
            {
                // Interface copy of the update call.
                var arguments = new object[] { memberNumber, suffix, request, token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("UpdateDateForPnsHandleAsync", new Type[] { typeof(long), typeof(int), typeof(global::App.Claims.PushRegistration), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<bool> UnregisterPnsHandleAsync(long memberNumber, int suffix, global::App.Claims.DeletedDeviceRegistration request, CancellationToken token)
            {
                // The unregister call uses DeletedDeviceRegistration as its request type.
                var arguments = new object[] { memberNumber, suffix, request, token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("UnregisterPnsHandleAsync", new Type[] { typeof(long), typeof(int), typeof(global::App.Claims.DeletedDeviceRegistration), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPushNotificationApi.UnregisterPnsHandleAsync(long memberNumber, int suffix, global::App.Claims.DeletedDeviceRegistration request, CancellationToken token)
            {
                // Interface copy of the unregister call.
                var arguments = new object[] { memberNumber, suffix, request, token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("UnregisterPnsHandleAsync", new Type[] { typeof(long), typeof(int), typeof(global::App.Claims.DeletedDeviceRegistration), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<bool> UpdateStatusHubAsync(long memberNumber, int suffix, global::App.Claims.OperationResult2 request, CancellationToken token)
            {
                // The status update sends an OperationResult2 object in the request slot, after
                // memberNumber and suffix.
                var arguments = new object[] { memberNumber, suffix, request, token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("UpdateStatusHubAsync", new Type[] { typeof(long), typeof(int), typeof(global::App.Claims.OperationResult2), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IPushNotificationApi.UpdateStatusHubAsync(long memberNumber, int suffix, global::App.Claims.OperationResult2 request, CancellationToken token)
            {
                // Interface copy of the status update.
                var arguments = new object[] { memberNumber, suffix, request, token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("UpdateStatusHubAsync", new Type[] { typeof(long), typeof(int), typeof(global::App.Claims.OperationResult2), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
