using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using WeakReference = System.WeakReference;

namespace App.Claims
{
    /// <summary>
    /// Notifies the application about connectivity changes while activities are shown.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class ConnectivityMessenger : ActivityLifecycleBase, IStartupTask, IStartable
    {
        /// <summary>
        /// Reference to the <see cref="IMessenger"/>.
        /// </summary>
        private readonly Lazy<IMessenger> messengerLazy;

        /// <summary>
        /// Reference to the <see cref="WeakReference" />.
        /// </summary>
        private readonly WeakReference<Application> applicationReference;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="messenger">The messenger.</param>
        public ConnectivityMessenger(Application application, Lazy<IMessenger> messenger)
        {
            this.messengerLazy = messenger;
            this.applicationReference = new(application);
            // Subscribed at construction, not in Start, so connectivity changes are reported even
            // before lifecycle callbacks are registered.
            Connectivity.ConnectivityChanged += this.OnConnectivityChanged;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="handle">The java handle.</param>
        /// <param name="transfer">The JNI ownership.</param>
        public ConnectivityMessenger(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing here matters because the static Connectivity event would otherwise
            // keep this object alive and keep sending messages.
            Connectivity.ConnectivityChanged -= this.OnConnectivityChanged;
            // The application is held weakly so this callback does not keep it alive; if it is
            // already gone there is nothing to unregister.
            if (this.applicationReference.TryGetTarget(out var application))
            {
                application.UnregisterActivityLifecycleCallbacks(this);
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc/>
        public void Start()
        {
            if (!this.applicationReference.TryGetTarget(out var application))
            {
                return;
            }

            // Unregistering first keeps Start idempotent: calling it twice must not register the
            // same callback twice and double every resume event.
            application.UnregisterActivityLifecycleCallbacks(this);
            application.RegisterActivityLifecycleCallbacks(this);
        }

        /// <inheritdoc />
        public override void OnActivityResumed(Activity activity)
        {
            // Only the offline state is re-announced on resume, so a screen opened while offline
            // learns it; being online sends nothing here.
            if (this.CanTriggerEvents(activity) && Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                var message = new BoolWrapper(false);

                // Sent from a background task so the resume callback returns at once; receivers
                // get the message off the UI thread.
                Task.Run(async () =>
                {
                    // Delay to allow the activity to be visible
                    await Task.Delay(200);

                    this.messengerLazy.Value.Send(message);
                });
            }
        }

        /// <inheritdoc />
        public override void OnActivityPaused(Activity activity)
        {
        }

        /// <summary>
        /// Method handling connectivity changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The connectivity event arguments.</param>
        private void OnConnectivityChanged(object? sender, ConnectivityChangedEventArgs args)
        {
            // May be null when no activity is current; null is not ActivityHost, so the message is
            // still sent.
            var currentActivity = Platform.CurrentActivity;
            if (!this.CanTriggerEvents(currentActivity))
            {
                return;
            }

            // Anything short of full internet access, such as constrained or local-only, counts as
            // offline.
            bool areOutgoingRequestsAllowed = args.NetworkAccess == NetworkAccess.Internet;
            this.messengerLazy.Value.Send(new BoolWrapper(areOutgoingRequestsAllowed));
        }

        /// <summary>
        /// Helper method which indicates if the events can be triggered for the given activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns>True if the events may be triggered, otherwise false.</returns>
        private bool CanTriggerEvents(Activity? activity)
        {
            // ActivityHost screens are the one kind excluded from both offline-on-resume and
            // connectivity-change messages.
            return activity is not ActivityHost;
        }
    }
}
