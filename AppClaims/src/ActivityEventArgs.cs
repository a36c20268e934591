/*
 * Message carrying an Android activity as HostActivity, which is set once in the constructor and
 * is read-only from outside.
 */
using Android.App;

namespace App.Claims
{
    public class ActivityEventArgs : MessageBase
    {
        #region Constructors and Destructors

        public ActivityEventArgs(
            Activity
                hostActivity)
        {
            this.HostActivity = hostActivity;
        }

        #endregion

        #region Public Properties

        public Activity HostActivity { get; private set; }

        #endregion
    }
}
