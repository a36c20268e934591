/*
 * Fetches the Firebase messaging token and hands it to push-notification registration. Initialize
 * starts Firebase with the given context and then requests the token on a background task,
 * registering this object as the completion listener. OnComplete registers a non-empty token and
 * logs any exception the task carries. Neither step is awaited by its caller, and failures go to a
 * logger.
 */
using System;
using Android.Content;
using Autofac;
using Firebase;
using Firebase.Messaging;
using Task = System.Threading.Tasks.Task;

namespace App.Claims
{
    /// <summary>
    /// Derives from Java.Lang.Object so it can be passed to AddOnCompleteListener as a Java
    /// listener.
    /// </summary>
    public class PushTokenRegistrar : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
    {
        private readonly Lazy<IPushNotificationRegistration> pushNotificationRegistrationService;
        private readonly Lazy<IExceptionLogger> logger;

        public PushTokenRegistrar(
            Lazy<IPushNotificationRegistration> pushNotificationRegistrationService,
            Lazy<IExceptionLogger> logger)
        {
            this.pushNotificationRegistrationService = pushNotificationRegistrationService;
            this.logger = logger;
        }

        /// <summary>
        /// Constructor taking a JNI handle, passed on to Java.Lang.Object. It leaves both Lazy
        /// fields unset.
        /// </summary>
        public PushTokenRegistrar(nint handle, Android.Runtime.JniHandleOwnership ownerShip)
            : base(handle, ownerShip)
        {
        }

        public void Initialize(Context context)
        {
            // Built from the container only if its Value is read, so it costs nothing when no
            // error occurs.
            var locallyResolvedLogger = new Lazy<IExceptionLogger>(
                () => ContainerBootstrap.Container.Resolve<IExceptionLogger>());

            try
            {
                FirebaseApp.InitializeApp(context);

                // Initialize returns without waiting for the token request. Errors thrown while
                // requesting are logged asynchronously through the container-resolved logger.
                Task.Run(
                    async () =>
                    {
                        try
                        {
                            FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(this);
                        }
                        catch (Exception exception)
                        {
                            await locallyResolvedLogger.Value.LogHandledExceptionAsync(exception);
                        }
                    }).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // The injected logger is used only if it has already been created. Otherwise the
                // container one is used, so a failure here does not force the injected Lazy to
                // build its value.
                if (this.logger.IsValueCreated)
                {
                    this.logger.Value.LogHandledException(exception);
                }
                else
                {
                    locallyResolvedLogger.Value.LogHandledException(exception);
                }
            }
        }

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                // A null or empty token string is skipped, and registration is not awaited.
                var token = task.Result.ToString();
                if (!string.IsNullOrEmpty(token))
                {
                    Task.Run(
                        async () =>
                        {
                            await this.pushNotificationRegistrationService.Value.RegisterPnsHandleAsync(token);
                        }).ConfigureAwait(false);
                }
            }

            // Checked separately from IsSuccessful, so any exception on the task is logged in the
            // background.
            if (task.Exception != null)
            {
                Task.Run(
                async () =>
                {
                    await this.logger.Value.LogHandledExceptionAsync(task.Exception);
                }).ConfigureAwait(false);
            }
        }
    }
}
