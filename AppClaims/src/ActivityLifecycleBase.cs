using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace App.Claims
{
    /// <summary>
    /// Base class for activity lifecycle callbacks which only need to react to a subset of the events.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class ActivityLifecycleBase : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        protected ActivityLifecycleBase()
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="handle">The java handle.</param>
        /// <param name="transfer">The JNI ownership.</param>
        protected ActivityLifecycleBase(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <inheritdoc />
        public abstract void OnActivityPaused(Activity activity);

        /// <inheritdoc />
        public abstract void OnActivityResumed(Activity activity);

        /// <inheritdoc />
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
        }

        /// <inheritdoc />
        public void OnActivityDestroyed(Activity activity)
        {
        }

        /// <inheritdoc />
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        /// <inheritdoc />
        public virtual void OnActivityStarted(Activity activity)
        {
        }

        /// <inheritdoc />
        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
