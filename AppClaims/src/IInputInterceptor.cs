/*
 * Raises events before key-down and touch input; the touch event passes its MotionEvent.
 */
using Android.Views;
using System;

namespace App.Claims
{
    public interface IInputInterceptor
    {
        event EventHandler BeforeKeyDown;
        event EventHandler<MotionEvent> BeforeTouch;
    }
}
