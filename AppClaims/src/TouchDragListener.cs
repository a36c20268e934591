/*
 * Lets a user drag a FloatView inside its parent view, then snaps it toward an edge when the
 * finger lifts. OnTouch handles each event: Down records where the finger grips the view and where
 * the view started, Move keeps the view clamped inside the parent, and Up snaps it by the
 * configured Edge and treats a small total movement as a click. Every event first goes through a
 * gesture detector whose listener watches for a fast horizontal fling past the parent's sides and
 * dismisses the view on one. The starting offsets, limits and snap options come from a DragState
 * value given to the constructor.
 */
using System;

using Android.Runtime;
using Android.Views;

using AndroidX.Core.View;

namespace App.Claims
{
    internal sealed class TouchDragListener : Java.Lang.Object, View.IOnTouchListener
    {
        /// <summary>
        /// Held weakly so this listener, which the view holds as its touch listener, does not keep
        /// the view alive; each method gives up when the view is gone.
        /// </summary>
        private readonly WeakReference<View> _viewReference;

        /// <summary>
        /// Receives every touch event before the drag logic, so fling detection sees the whole
        /// gesture.
        /// </summary>
        private readonly GestureDetectorCompat _gestureDetector;

        private readonly Edge _snapMode;

        private readonly bool _animateSnap;

        /// <summary>
        /// 15 dp in pixels; the smallest Y a drag may reach, applied after the other vertical
        /// clamps so it wins over them.
        /// </summary>
        private readonly float _topInset;

        private readonly float _leftLimit;

        private readonly float _bottomLimit;

        /// <summary>
        /// Gap between the view's position and the finger's raw position, set on Down so the view
        /// keeps its grip point while moving.
        /// </summary>
        private float _offsetX;

        private float _offsetY;

        /// <summary>
        /// View position at Down, compared on Up to tell a tap from a drag.
        /// </summary>
        private float _startX;

        private float _startY;

        /// <summary>
        /// Copies each DragState value once; the offsets and start position are overwritten on
        /// every Down, while the limits and snap options stay fixed. InstantMove is inverted, so
        /// true means jump without animation.
        /// </summary>
        public TouchDragListener(View view, DragState state)
        {
            _viewReference = new WeakReference<View>(view);
            _gestureDetector = new GestureDetectorCompat(view.Context, new GestureListener(this));
            _topInset = DisplayExtensions.DpToPixels(15f);
            _offsetX = state.OffsetX;
            _offsetY = state.OffsetY;
            _startX = state.StartX;
            _startY = state.StartY;
            _leftLimit = state.LeftLimit;
            _bottomLimit = state.BottomLimit;
            _animateSnap = !state.InstantMove;
            _snapMode = state.SnapMode;
        }

        /// <summary>
        /// Used by the Android runtime to wrap an existing Java object; it sets none of the drag
        /// fields.
        /// </summary>
        public TouchDragListener(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Returns true for the Down, Move and Up events it handles, and false otherwise, including
        /// when the view is gone, is not a FloatView, or has no View parent.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (!_viewReference.TryGetTarget(out View view)
                || view is not FloatView floatView
                || view.Parent is not View parent)
            {
                return false;
            }

            // A gesture the detector reports as handled, a dismissing fling, ends processing here
            // so the view is not also snapped.
            if (_gestureDetector.OnTouchEvent(e))
            {
                return false;
            }

            int parentHeight = parent.Height;
            int parentWidth = parent.Width;
            // Largest X that keeps the view and its end margin inside the parent; e.g. a 1080 px
            // parent, 200 px view and 20 px margin give 860.
            float rightLimit = parentWidth - view.Width - ViewMarginExtensions.GetEndMargin(view);
            int horizontalCenter = parentWidth / 2;
            // Largest Y in the same way, keeping the bottom margin clear.
            float maxY = parentHeight - view.Height - ViewMarginExtensions.GetBottomMargin(view);
            int verticalCenter = parentHeight / 2;

            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    // Raw coordinates are screen-based while GetX is parent-relative, so storing
                    // the difference lets Move place the view by adding it back.
                    _offsetX = view.GetX() - e.RawX;
                    _offsetY = view.GetY() - e.RawY;
                    _startX = view.GetX();
                    _startY = view.GetY();
                    floatView.AnimateScale(0.9f);
                    return true;

                case MotionEventActions.Move:
                    // Clamped to the range from _leftLimit to rightLimit.
                    float x = e.RawX + _offsetX;
                    x = Math.Max(_leftLimit, x);
                    x = Math.Min(rightLimit, x);
                    view.SetX(x);

                    // Clamped between _bottomLimit and maxY, then raised to at least _topInset;
                    // e.g. with _bottomLimit 0, maxY 1500 and a raw result of 10, y becomes the 15
                    // dp inset.
                    float y = e.RawY + _offsetY;
                    y = Math.Max(_bottomLimit, y);
                    y = Math.Min(maxY, y);
                    y = Math.Max(y, _topInset);
                    view.SetY(y);

                    // The half that holds the view's center sets the badge alignment while
                    // dragging; DockPosition stays Medium until release.
                    float centerX = x + view.Width / 2;
                    floatView.BadgeAlignment = centerX >= horizontalCenter
                        ? ItemSelection.Selected
                        : default(ItemSelection);
                    floatView.DockPosition = PanelSize.Medium;
                    return true;

                // Restores the scale shrunk on Down, then snaps by the finger's raw position
                // against the parent's center, not the view's center.
                case MotionEventActions.Up:
                    floatView.AnimateScale(1f);
                    switch (_snapMode)
                    {
                        // Snaps X to whichever side the finger is on, then sets badge and dock
                        // from that side: Large for the right half, Small for the left.
                        case Edge.Right:
                            if (e.RawX >= horizontalCenter)
                            {
                                if (_animateSnap)
                                {
                                    view.Animate()?.X(rightLimit)?.SetDuration(250)?.Start();
                                }
                                else
                                {
                                    view.SetX(rightLimit);
                                }
                            }
                            else
                            {
                                if (_animateSnap)
                                {
                                    view.Animate()?.X(_leftLimit)?.SetDuration(250)?.Start();
                                }
                                else
                                {
                                    view.SetX(_leftLimit);
                                }
                            }

                            floatView.BadgeAlignment = e.RawX >= horizontalCenter
                                ? ItemSelection.Selected
                                : default(ItemSelection);
                            floatView.DockPosition = floatView.BadgeAlignment == ItemSelection.Selected
                                ? PanelSize.Large
                                : PanelSize.Small;
                            break;

                        // Snaps only vertically, to maxY in the lower half or _bottomLimit in the
                        // upper half.
                        case Edge.Bottom:
                            if (e.RawY >= verticalCenter)
                            {
                                if (_animateSnap)
                                {
                                    view.Animate()?.Y(maxY)?.SetDuration(250)?.Start();
                                }
                                else
                                {
                                    view.SetY(maxY);
                                }
                            }
                            else
                            {
                                if (_animateSnap)
                                {
                                    view.Animate()?.Y(_bottomLimit)?.SetDuration(250)?.Start();
                                }
                                else
                                {
                                    view.SetY(_bottomLimit);
                                }
                            }

                            break;

                        // Moves X only when the finger is in the right half and leaves it
                        // unchanged otherwise, then snaps Y as the Bottom case does.
                        case Edge.Left:
                            if (e.RawX >= horizontalCenter)
                            {
                                if (_animateSnap)
                                {
                                    view.Animate()?.X(rightLimit)?.SetDuration(250)?.Start();
                                }
                                else
                                {
                                    view.SetX(rightLimit);
                                }
                            }

                            if (e.RawY >= verticalCenter)
                            {
                                if (_animateSnap)
                                {
                                    view.Animate()?.Y(maxY)?.SetDuration(250)?.Start();
                                }
                                else
                                {
                                    view.SetY(maxY);
                                }
                            }
                            else
                            {
                                if (_animateSnap)
                                {
                                    view.Animate()?.Y(_bottomLimit)?.SetDuration(250)?.Start();
                                }
                                else
                                {
                                    view.SetY(_bottomLimit);
                                }
                            }

                            break;
                    }

                    // A shift of at most 16 px on both axes from the Down position, read at this
                    // moment, counts as a tap and is passed on as a click.
                    if (Math.Abs(view.GetX() - _startX) <= 16f
                        && Math.Abs(view.GetY() - _startY) <= 16f)
                    {
                        view.PerformClick();
                    }

                    return true;

                // Cancel and other actions go unhandled, leaving the view where it is.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Zero when the view or its parent is gone, so any positive projected fling X counts as
        /// outside.
        /// </summary>
        private int GetParentWidth()
        {
            if (_viewReference.TryGetTarget(out View view) && view.Parent is View parent)
            {
                return parent.Width;
            }

            return 0;
        }

        /// <summary>
        /// Asks the FloatView to raise its visibility-change notification with true; does nothing
        /// once the view is gone.
        /// </summary>
        private void DismissFloatView()
        {
            if (_viewReference.TryGetTarget(out View view) && view is FloatView floatView)
            {
                floatView.RaiseVisibilityChanged(true);
            }
        }

        /// <summary>
        /// Holds the drag listener weakly, since that listener owns the detector that owns this
        /// object.
        /// </summary>
        private class GestureListener : Java.Lang.Object, GestureDetector.IOnGestureListener
        {
            private readonly WeakReference<TouchDragListener> _listenerReference;

            public GestureListener(TouchDragListener listener)
            {
                _listenerReference = new WeakReference<TouchDragListener>(listener);
            }

            public GestureListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            /// <summary>
            /// This and the other callbacks besides OnFling return false or do nothing, so only a
            /// dismissing fling is reported as handled.
            /// </summary>
            public bool OnDown(MotionEvent e)
            {
                return false;
            }

            /// <summary>
            /// Projects where the fling would carry the finger horizontally and dismisses the view
            /// when that point leaves the parent at more than 5000 px/s.
            /// </summary>
            public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                // The first event can be null, and then no projection is possible.
                if (e1 == null)
                {
                    return false;
                }

                if (!_listenerReference.TryGetTarget(out TouchDragListener listener))
                {
                    return false;
                }

                long downTime = e1.EventTime;
                // Gesture time in seconds times horizontal velocity; e.g. 200 ms at 6000 px/s
                // gives 1200 px, so a start at 500 lands at 1700, outside a 1080 px parent, and
                // the view is dismissed.
                float distance = (e2.EventTime - downTime) / 1000f * velocityX;
                float projectedX = e1.RawX + distance;
                bool outside = projectedX > listener.GetParentWidth() || projectedX < 0f;
                bool fast = Math.Abs(velocityX) > 5000f;

                if (outside && fast)
                {
                    listener.DismissFloatView();
                    return true;
                }

                return false;
            }

            public void OnLongPress(MotionEvent e)
            {
            }

            public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                return false;
            }

            public void OnShowPress(MotionEvent e)
            {
            }

            public bool OnSingleTapUp(MotionEvent e)
            {
                return false;
            }
        }

        /// <summary>
        /// Initial values for the constructor; as a struct it is copied in, so later changes to the
        /// caller's copy do not reach the listener.
        /// </summary>
        public struct DragState
        {
            private float _startX;

            private float _startY;

            private float _offsetX;

            private float _offsetY;

            private float _leftLimit;

            private float _bottomLimit;

            /// <summary>
            /// True makes snaps jump at once instead of animating over 250 ms.
            /// </summary>
            private bool _instantMove;

            /// <summary>
            /// Chooses the snapping branch Up runs; any other value skips snapping but keeps the
            /// click check.
            /// </summary>
            private Edge _snapMode;

            public float StartX
            {
                readonly get { return _startX; }
                set { _startX = value; }
            }

            public float StartY
            {
                readonly get { return _startY; }
                set { _startY = value; }
            }

            public float OffsetX
            {
                readonly get { return _offsetX; }
                set { _offsetX = value; }
            }

            public float OffsetY
            {
                readonly get { return _offsetY; }
                set { _offsetY = value; }
            }

            public float LeftLimit
            {
                readonly get { return _leftLimit; }
                set { _leftLimit = value; }
            }

            public float BottomLimit
            {
                readonly get { return _bottomLimit; }
                set { _bottomLimit = value; }
            }

            public bool InstantMove
            {
                readonly get { return _instantMove; }
                set { _instantMove = value; }
            }

            public Edge SnapMode
            {
                readonly get { return _snapMode; }
                set { _snapMode = value; }
            }
        }
    }
}
