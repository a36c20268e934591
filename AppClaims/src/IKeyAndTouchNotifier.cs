using System;
using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// Notifies before key and touch events.
    /// </summary>
    public interface IKeyAndTouchNotifier
    {
        /// <summary>
        /// Raised before a key down.
        /// </summary>
        event System.EventHandler BeforeKeyDown;

        /// <summary>
        /// Raised before a touch.
        /// </summary>
        event System.EventHandler<MotionEvent> BeforeTouch;
    }
}
