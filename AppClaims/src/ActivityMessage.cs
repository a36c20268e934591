/*
 * Carries a strong reference to an activity as a payload; only the constructor sets the property.
 */
namespace App.Claims;

using Android.App;

public class ActivityMessage : PayloadHolder
{
    private Activity? activity;

    public ActivityMessage(Activity activity)
    {
        this.Activity = activity;
    }

    public Activity? Activity
    {
        get { return this.activity; }
        private set { this.activity = value; }
    }
}
