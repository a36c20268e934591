using System;
using Android.OS;
using Android.Runtime;
using Object = Java.Lang.Object;

namespace App.Claims
{
    /// <summary>
    /// A base activity that forwards its lifecycle to the floating view manager.
    /// </summary>
    public abstract class LifecycleForwardingActivity : BaseLifecycleActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LifecycleForwardingActivity"/> class.
        /// </summary>
        protected LifecycleForwardingActivity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LifecycleForwardingActivity"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer.</param>
        protected LifecycleForwardingActivity(IntPtr handle, JniHandleOwnership transfer)
           : base(handle, transfer)
        {
        }

        /// <inheritdoc/>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Attaching in OnPostCreate runs after the activity's own creation, including any
            // state restore, has finished.
            FloatViewManager.Instance.AttachView(this, false);
        }

        /// <inheritdoc/>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaching after the base teardown keeps the manager from holding a reference to a
            // destroyed activity.
            FloatViewManager.Instance.DetachView(this);
        }

        /// <inheritdoc/>
        protected override void OnPause()
        {
            // The manager is told about the pause before the base class runs, and about a resume
            // before the base class runs too.
            FloatViewManager.Instance.OnPause(this);
            base.OnPause();
        }

        /// <inheritdoc/>
        protected override void OnResume()
        {
            FloatViewManager.Instance.OnResume(this);
            base.OnResume();
        }

        /// <inheritdoc/>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The manager is handed the outgoing bundle after the base class has written its own
            // entries.
            FloatViewManager.Instance.RestoreState(this, outState);
        }

        /// <inheritdoc/>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            FloatViewManager.Instance.SaveState(this, savedInstanceState);
        }
    }
}
