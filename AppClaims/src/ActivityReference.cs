/*
 * Message that refers to an Android activity through a weak reference, so holding the message does
 * not keep the activity alive, plus a MessageDirection value fixed at construction.
 */
using System;
using Android.App;

namespace App.Claims
{
    public class ActivityReference : MessageBase
    {
        #region Fields

        private readonly WeakReference<Activity> activityReference;

        private MessageDirection callbacks;

        #endregion

        #region Constructors and Destructors

        public ActivityReference(
            Activity
                activity,
            MessageDirection
                callbacks)
        {
            this.activityReference = new WeakReference<Activity>(activity);
            this.Callbacks = callbacks;
        }

        #endregion

        #region Public Properties

        public Activity TargetActivity
        {
            get
            {
                // Returns null once the activity has been collected, so callers must check before
                // use.
                return activityReference.TryGetTarget(out var activity) ? activity : null;
            }
        }

        public MessageDirection Callbacks { get => callbacks; private set => callbacks = value; }

        #endregion
    }
}
