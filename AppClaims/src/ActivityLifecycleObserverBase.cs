using System;
using Android.App;
using Android.OS;

namespace App.Claims
{
    /// <inheritdoc/>
    internal abstract class ActivityLifecycleObserverBase : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        /// <inheritdoc/>
        public abstract void OnActivityPaused(Android.App.Activity activity);

        /// <inheritdoc/>
        public abstract void OnActivityResumed(Android.App.Activity activity);

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityLifecycleObserverBase"/> class.
        /// </summary>
        protected ActivityLifecycleObserverBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityLifecycleObserverBase"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer.</param>
        protected ActivityLifecycleObserverBase(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <inheritdoc/>
        public void OnActivityCreated(Android.App.Activity activity, Android.OS.Bundle? savedInstanceState)
        {
        }

        /// <inheritdoc/>
        public void OnActivityDestroyed(Android.App.Activity activity)
        {
        }

        /// <inheritdoc/>
        public void OnActivitySaveInstanceState(Android.App.Activity activity, Android.OS.Bundle? outState)
        {
        }

        /// <inheritdoc/>
        public virtual void OnActivityStarted(Android.App.Activity activity)
        {
        }

        /// <inheritdoc/>
        public void OnActivityStopped(Android.App.Activity activity)
        {
        }
    }
}
