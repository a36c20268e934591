// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's core code calls; plain, nothing drawn, state kept in memory.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public enum ParcelableWriteFlags
    {
        None = 0,
        ReturnValue = 1,
    }

    public sealed partial class Parcel : Java.Lang.Object
    {
        private readonly Queue<object> values = new Queue<object>();

        public void WriteInt(int value) => values.Enqueue(value);

        public void WriteFloat(float value) => values.Enqueue(value);

        public int ReadInt() => values.Count > 0 ? (int)values.Dequeue() : 0;

        /// <summary>
        /// Values come back in written order and type; reading a float where an int was written
        /// throws here, while Android reinterprets the bytes.
        /// </summary>
        public float ReadFloat() => values.Count > 0 ? (float)values.Dequeue() : 0f;
    }
}

namespace Android.Views
{
    public partial class View
    {
        public partial class BaseSavedState
        {
            public BaseSavedState(Android.OS.Parcel source) { }

            public BaseSavedState(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

            /// <summary>
            /// Writes nothing, and the Parcel constructor reads nothing, while Android's saved
            /// state carries its superclass state through the parcel.
            /// </summary>
            public virtual void WriteToParcel(Android.OS.Parcel dest, [GeneratedEnum] Android.OS.ParcelableWriteFlags flags) { }
        }
    }

    public partial class GestureDetector : Java.Lang.Object
    {
        public partial interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

            void OnLongPress(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

            void OnShowPress(MotionEvent e);

            bool OnSingleTapUp(MotionEvent e);
        }
    }
}

namespace AndroidX.Core.View
{
    using Android.Views;

    public partial class GestureDetectorCompat : Java.Lang.Object
    {
        private readonly GestureDetector.IOnGestureListener listener;

        public GestureDetectorCompat(Android.Content.Context context, GestureDetector.IOnGestureListener listener)
        {
            this.listener = listener;
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            // Only Down and Up reach the listener, each Up as a single tap; Android also detects
            // long presses, scrolls and flings from timing and movement.
            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    return listener.OnDown(e);
                case MotionEventActions.Up:
                    return listener.OnSingleTapUp(e);
                default:
                    return false;
            }
        }
    }
}

namespace Android.Views.Animations
{
    public partial class AnticipateInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public partial class AnticipateOvershootInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public partial class BounceInterpolator : Java.Lang.Object, IInterpolator
    {
    }
}

namespace AndroidX.Work
{
    public partial class WorkManager
    {
        public WorkContinuation BeginUniqueWork(string uniqueWorkName, ExistingWorkPolicy policy, OneTimeWorkRequest work) => new WorkContinuation(() => EnqueueUniqueWork(uniqueWorkName, policy, work));
    }

    public partial class WorkContinuation : Java.Lang.Object
    {
        private readonly Func<Operation> enqueue;

        internal WorkContinuation(Func<Operation> enqueue) => this.enqueue = enqueue;

        public Operation Enqueue() => enqueue();
    }
}

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable
    {
        public void SetColorFilter(Android.Graphics.ColorFilter colorFilter) { }
    }
}

namespace Android.Views
{
    public partial class MotionEvent
    {
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
    }
}

namespace Java.Lang
{
    public partial class Object
    {
        public static explicit operator string(Object value) => value?.ToString();
    }
}

namespace Android.Flexbox
{
    using Android.Content;
    using Android.Util;

    public partial class FlexboxLayout : Android.Views.ViewGroup
    {
        public FlexboxLayout(Context context) : base(context) { }

        public FlexboxLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public FlexboxLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public FlexboxLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
