/*
 * Initializes Firebase and asks Firebase Messaging for the device push token, getting the result
 * through the Play services completion callback. A successful, non-empty token is passed to
 * PushRegistrationService.RegisterPnsHandleAsync, and any task exception is logged. Both run on
 * the thread pool without being awaited, so callers never wait for registration.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Firebase;
using Firebase.Messaging;
using Android.Content;
using Android.Gms.Tasks;

namespace App.Claims {
    public class PushTokenRegistrar : Java.Lang.Object, IOnCompleteListener {
        private readonly Lazy<PushRegistrationService> pushRegistrationService;
        private readonly Lazy<ILoggingService> loggingService;

        public PushTokenRegistrar(Lazy<PushRegistrationService> pushRegistrationService, Lazy<ILoggingService> loggingService) {
            this.pushRegistrationService = pushRegistrationService;
            this.loggingService = loggingService;
        }

        public PushTokenRegistrar(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public void InitializeFirebase(Context context) {
            // Fallback logger resolved from the container only on first use, independent of the
            // injected one.
            var loggingServiceLazy = new Lazy<ILoggingService>(() => ContainerSetup.Container.Resolve<ILoggingService>());

            try {
                FirebaseApp.InitializeApp(context);
                // The token request runs in the background and is not awaited, so
                // InitializeFirebase returns before OnComplete fires.
                System.Threading.Tasks.Task.Run(async () => {
                    try {
                        FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(this);
                    } catch (Exception ex) {
                        await loggingServiceLazy.Value.LogHandledExceptionAsync(ex);
                    }
                }).ConfigureAwait(false);
            } catch (Exception ex) {
                // Uses the injected logger only if it was already created, otherwise the
                // container-resolved one.
                if (this.loggingService.IsValueCreated) {
                    this.loggingService.Value.LogHandledException(ex);
                } else {
                    loggingServiceLazy.Value.LogHandledException(ex);
                }
            }
        }

        public void OnComplete(Android.Gms.Tasks.Task task) {
            if (task.IsSuccessful) {
                string token = task.Result.ToString();

                if (!string.IsNullOrEmpty(token)) {
                    System.Threading.Tasks.Task.Run(async () => await this.pushRegistrationService.Value.RegisterPnsHandleAsync(token)).ConfigureAwait(false);
                }
            }

            // Checked apart from IsSuccessful, so a failed task is still logged although no token
            // is registered.
            if (task.Exception != null) {
                System.Threading.Tasks.Task.Run(async () => await this.loggingService.Value.LogHandledExceptionAsync(task.Exception)).ConfigureAwait(false);
            }
        }
    }
}
