/*
 * Broadcasts lifecycle and permission events from the activity to the rest of the app. On pause
 * and resume it updates a static pending flag and sends the current activity through the
 * messenger, with a backward or forward direction. Permission results go first to the MAUI
 * platform and then to weak subscribers of PermissionsRequested. A static staged page name is
 * handed to the instance on resume, and teardown calls ReleaseAndroidReferences before the base
 * destroy.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Autofac;
using WeakEvent;

namespace App.Claims
{
    public abstract partial class PermissionAwareActivity : LifecycleActivity, IPermissionRequester
    {
        /// <summary>
        /// Static and lazy, so the messenger is resolved once, on the first pause or resume, and
        /// shared by every activity.
        /// </summary>
        private static readonly Lazy<IMessenger> messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());

        private string pendingPageName;
        internal string PendingPageName
        {
            get { return pendingPageName; }
            set { pendingPageName = value; }
        }

        /// <summary>
        /// Shared by all instances. It is true between a pause and the next resume of any derived
        /// activity.
        /// </summary>
        private static bool permissionsPending;
        public static bool PermissionsPending
        {
            get { return permissionsPending; }
            private set { permissionsPending = value; }
        }

        protected PermissionAwareActivity()
        {
        }

        protected PermissionAwareActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public static void BackPressOnUiThread()
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            if (activity is null)
                return;

            // OnBackPressed must run on the UI thread, so the call is posted there from whatever
            // thread calls this.
            activity?.RunOnUiThread(() =>
            {
                activity.OnBackPressed();
            });
        }

        /// <summary>
        /// Subscribers are held weakly, so a collected listener is not kept alive by this activity.
        /// </summary>
        private readonly WeakEventSource<PermissionsResultEventArgs> permissionsRequested = new WeakEventSource<PermissionsResultEventArgs>();
        public event EventHandler<PermissionsResultEventArgs> PermissionsRequested { add { permissionsRequested.Subscribe(value); } remove { permissionsRequested.Unsubscribe(value); } }

        internal static string StagedPageName { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ProviderFinderApplication.EnsureInitialised();
        }

        protected virtual void ReleaseAndroidReferences()
        {
        }

        protected override void OnDestroy()
        {
            // Subclasses release their view references before the base destroy and the dispose
            // that follows it.
            ReleaseAndroidReferences();
            base.OnDestroy();
            base.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized, false);
        }

        protected override void OnPause()
        {
            base.OnPause();
            PermissionsPending = true;
            messenger.Value.Send(new ActivityReferenceMessage(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, AnimationDirection.Backward));
        }

        protected override void OnResume()
        {
            // A staged name is consumed once. It moves to this instance only when no page name is
            // pending, and is then cleared so later resumes do not reuse it.
            if (string.IsNullOrEmpty(PendingPageName))
            {
                PendingPageName = StagedPageName;
                StagedPageName = null;
            }

            base.OnResume();
            PermissionsPending = false;
            messenger.Value.Send(new ActivityReferenceMessage(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, AnimationDirection.Forward));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            permissionsRequested.Raise(this, new PermissionsResultEventArgs(requestCode, permissions, grantResults));
        }

        void IPermissionRequester.RequestPermissions(string[] permissions, int requestCode)
        {
            base.RequestPermissions(permissions, requestCode);
        }
    }
}
