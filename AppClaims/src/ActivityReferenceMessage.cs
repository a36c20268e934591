/*
 * Carries an activity through a weak reference, together with an AnimationDirection, so that
 * holding the message does not keep the activity alive.
 */
namespace App.Claims;

using Android.App;

public class ActivityReferenceMessage : PayloadHolder
{
    private readonly WeakReference<Activity> activity;
    private AnimationDirection callback;

    public ActivityReferenceMessage(Activity activity, AnimationDirection callback)
    {
        this.activity = new WeakReference<Activity>(activity);
        this.Callback = callback;
    }

    public Activity? Activity
    {
        get
        {
            // Returns null once the activity has been garbage collected.
            if (!this.activity.TryGetTarget(out var act))
            {
                return null;
            }

            return act;
        }
    }

    public AnimationDirection Callback
    {
        get { return this.callback; }
        private set { this.callback = value; }
    }
}
