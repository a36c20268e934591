/*
 * Lets the user drag a FloatView around inside its parent view and keeps it within bounds while it
 * moves. On release it snaps the view to an edge according to SnapEdge, and counts a small
 * movement as a click. OnTouch first passes each event to a GestureDetectorCompat built on
 * GestureForwarder. Of that forwarder's callbacks only OnFling acts, and it reaches back through a
 * weak reference to GetParentWidth and NotifyDismissed to report a fast horizontal fling out of
 * the parent. Down stores the finger offset and start position that Move and Up read, so those
 * handlers depend on a prior Down. The view is held weakly; once it is collected, OnTouch returns
 * false.
 */
using AndroidX.Core.View;
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using JObject = Java.Lang.Object;

namespace App.Claims
{
    /// <summary>
    /// The view given to the constructor is the one moved; the v argument of OnTouch is not used.
    /// </summary>
    internal sealed class DraggableTouchListener : JObject, View.IOnTouchListener
    {
        /// <summary>
        /// Horizontal speed in pixels per second that a fling must exceed before it can dismiss the
        /// view.
        /// </summary>
        private const float VIEW_HIDE_FLING_TRESHOLD = 5000f;
        /// <summary>
        /// Passed to AnimateScale when a touch goes down; the value below is passed on release.
        /// </summary>
        private const float disabledCheckBoxOpacity = 0.9f;
        private const float enabledCheckBoxOpacity = 1f;
        /// <summary>
        /// Snap animation length in milliseconds, as taken by SetDuration.
        /// </summary>
        private const long defaultAnimationDuration = 250L;

        #region Nested class

        /// <summary>
        /// Forwards detector callbacks to the listener and acts only on flings. It holds its owner
        /// weakly, so the forwarder does not keep the listener reachable.
        /// </summary>
        private class GestureForwarder : JObject, GestureDetector.IOnGestureListener
        {
            readonly WeakReference<DraggableTouchListener> _owner;

            public GestureForwarder(DraggableTouchListener owner)
            {
                _owner = new WeakReference<DraggableTouchListener>(owner);
            }

            /// <summary>
            /// Binding-runtime constructor that wraps an existing Java peer.
            /// </summary>
            public GestureForwarder(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer) { }
 
            /// <summary>
            /// The detector's result for a Down comes from here, so returning false lets OnTouch go
            /// on to handle the Down itself.
            /// </summary>
            public bool OnDown(MotionEvent e)
            {
                return false;
            }

            public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                var distance = float.NaN;
                var rawXEndEvent = float.NaN;

                // Without the start event there is no start time or start position to project
                // from.
                if (e1 == null)
                {
                    return false;
                }

                // If the listener has been collected, the fling is ignored.
                if (_owner.TryGetTarget(out var target))
                {
                    var startTime = e1.EventTime;
                    var endTime = e2.EventTime;

                    // Projects where the fling would end from the time between events and the
                    // horizontal velocity. Example: RawX 300, events 100 ms apart, velocityX -6000
                    // px/s gives -600 and an end of -300, which is a left swipe.
                    distance = (endTime - startTime) / 1000f * velocityX;
                    rawXEndEvent = e1.RawX + distance;

                    var leftSwipe = rawXEndEvent < 0;
                    var flingVeroticityVelocity = System.Math.Abs(velocityX) > VIEW_HIDE_FLING_TRESHOLD;
                    // Parent width in pixels. It is 0 when the view or its parent is gone, and
                    // then any projected end above 0 counts as past the right edge.
                    var maxFlingDistance = target.GetParentWidth();

                    // Both conditions are required. With the end at -300, a velocityX of -6000
                    // dismisses, but -4000 does not because it is under the threshold.
                    if (((leftSwipe || rawXEndEvent > maxFlingDistance)
                         && flingVeroticityVelocity))
                    {
                        // Returning true makes OnTouch return false at once, so a dismissing fling
                        // skips snapping and click detection.
                        target.NotifyDismissed();
                        return true;
                    }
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
        #endregion

        /// <summary>
        /// Held weakly so the listener does not keep the view alive; every handler checks it again
        /// before use.
        /// </summary>
        private readonly WeakReference<Android.Views.View> _viewReference;
        /// <summary>
        /// Every event is fed to this detector before OnTouch handles it.
        /// </summary>
        private readonly GestureDetectorCompat _gestureDetector;
        /// <summary>
        /// Chooses what happens on release: Fill snaps X, Crop snaps Y, and Stretch snaps Y plus X
        /// toward the right edge only.
        /// </summary>
        private readonly ImageScaleMode _snapEdge;
        private readonly bool _animationDisabled;
        /// <summary>
        /// Smallest Y allowed while dragging: 15 converted with DensityExtensions.ToPixels. It is
        /// applied last, so it overrides the bottom bound.
        /// </summary>
        private readonly float _topInset;
        /// <summary>
        /// Lowest X the view may take while dragging; it is also the left snap target.
        /// </summary>
        private readonly float _minX;
        /// <summary>
        /// Lowest Y the view may take before the top inset is applied; it is also the upper snap
        /// target in Crop and Stretch.
        /// </summary>
        private readonly float _maxY;

        #region Property

        /// <summary>
        /// Offset from the finger's raw screen position to the view's position. Move adds it back
        /// so the view does not jump under the finger.
        /// </summary>
        private float TouchOffsetX { get; set; }
        private float TouchOffsetY { get; set; }
        /// <summary>
        /// Position of the view at Down, compared on Up to tell a click from a drag.
        /// </summary>
        private float StartX { get; set; }
        private float StartY { get; set; }
        #endregion
        #region Constructor

        /// <summary>
        /// OnTouch only acts when checkBoxWrapper is a FloatView whose parent is a View. The
        /// offsets and start position taken from options are replaced at the first Down.
        /// </summary>
        public DraggableTouchListener(Android.Views.View checkBoxWrapper, DragSettings options)
        {
              
            _viewReference = new WeakReference<Android.Views.View>(checkBoxWrapper);
            TouchOffsetX = options.OffsetX;
            TouchOffsetY = options.OffsetY;
            _animationDisabled = options.AnimationDisabled;
            _topInset = DensityExtensions.ToPixels(15F);
            _minX = options.MinX;
            _maxY = options.MaxY;
            StartX = options.OriginX;
            StartY = options.OriginY;
            _snapEdge = options.SnapEdge;
            // The forwarder gets this instance so a fling can reach NotifyDismissed.
            _gestureDetector = new GestureDetectorCompat(checkBoxWrapper.Context, new GestureForwarder(this)); 
        }

        /// <summary>
        /// None of the readonly fields are set on this path.
        /// </summary>
        public DraggableTouchListener(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer) { }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when it handled Down, Move or Up itself. Other actions, a missing view
        /// or parent, and events the detector consumes return false.
        /// </summary>
        public bool OnTouch(Android.Views.View v, MotionEvent e) {
            if (_viewReference.TryGetTarget(out var view)
                && view is FloatView 
                && view.Parent is Android.Views.View target) {

                // The detector only reports true here for a dismissing fling, so the view is
                // neither moved nor snapped.
                if (_gestureDetector.OnTouchEvent(e))
                {
                    return false;
                }
                

                var parentViewHeight = target.Height;

                var parentViewWidth = target.Width;

                // Largest X that keeps the view and its right margin inside the parent, and the
                // right snap target. Example: parent 1080, view 200, margin 16 gives 864.
                var minX = parentViewWidth - view.Width - ViewMarginExtensions.GetRightMargin(view);
                // Integer division; this value splits left from right for docking and snapping.
                var middlePointX = parentViewWidth / 2;

                // Largest Y that keeps the view and its bottom margin inside the parent, and the
                // bottom snap target.
                var minY =  (parentViewHeight - view.Height - ViewMarginExtensions.GetBottomMargin(view));
                var middlePointY = parentViewHeight / 2;

                float x;
                float y;

                // Not null here because the guard above checked the type.
                var checkBox = view as FloatView;
                switch (e.ActionMasked)
                {



                    case MotionEventActions.Down:
                        {
                            // Keeps the grab point fixed. A view at X 100 grabbed at RawX 130
                            // gives -30, so a later RawX 230 places it at 200.
                            TouchOffsetX = view.GetX() - e.RawX;
                            TouchOffsetY = view.GetY() - e.RawY;
                            StartX = view.GetX();
                            StartY = view.GetY();
                            checkBox.AnimateScale(disabledCheckBoxOpacity);
                            break;
                        }

                    case MotionEventActions.Move:
                        {
                            x = e.RawX + TouchOffsetX;
                            y = e.RawY + TouchOffsetY;
                            // X is clamped to [_minX, minX] with the right bound applied last, so
                            // the right bound wins if the range is empty. Y is raised to _maxY,
                            // lowered to minY, then raised to _topInset.
                            x = System.Math.Max(_minX, x);
                            x = System.Math.Min(minX, x);
                            y = System.Math.Max(_maxY, y);
                            y = System.Math.Min(y, minY);
                            y = System.Math.Max(y, _topInset);

                            view.SetY(y);
                            view.SetX(x);
                            // Docks by the view's centre: On left of the parent's middle, Off
                            // otherwise. During a drag the mode is always Regular.
                            var viewEndPointX = x + view.Width / 2;
                            checkBox.Dock = viewEndPointX < (middlePointX) ? ToggleMode.On : ToggleMode.Off;
                            checkBox.Mode = ViewDensity.Regular;
                            break;
                        }

                    case MotionEventActions.Up:
                        {
                            checkBox.AnimateScale(enabledCheckBoxOpacity);
                            var isClick = System.Math.Abs(view.GetX() - StartX) <= 16f && System.Math.Abs(view.GetY() - StartY) <= 16f;

                            // The snap side is chosen from the finger's raw position at release,
                            // not from the view's position.
                            switch (_snapEdge)
                            {
                                case ImageScaleMode.Fill:
                                {
                                    // Released in the right half snaps to minX; otherwise the view
                                    // snaps to _minX.
                                    if (e.RawX >= middlePointX)
                                {
                                        if (!_animationDisabled)
                                        {
                                            // The animation runs after this handler returns, so
                                            // GetX still reports the unsnapped X until it plays.
                                            view.Animate()?.X(minX)?.SetDuration(defaultAnimationDuration)?.Start();
                                        }
                                        else
                                        {
                                            view.SetX(minX);
                                        }
                                    }
                                    else
                                    {
                                        if (!_animationDisabled)
                                        {
                                            view.Animate()?.X(_minX)?.SetDuration(defaultAnimationDuration)?.Start();
                                        }
                                        else
                                        {
                                            view.SetX(_minX);
                                        }
                                    }

                                    // Recomputed from the release point: On (left half) gets
                                    // Compact and Off gets Regular.
                                    checkBox!.Dock = e.RawX < middlePointX ? ToggleMode.On : ToggleMode.Off;
                                        checkBox.Mode = checkBox.Dock == ToggleMode.On ? ViewDensity.Compact : ViewDensity.Regular;
                                        break;
                                }
                                // Only Y snaps here, to minY in the lower half or _maxY in the
                                // upper half; Dock and Mode keep their Move values.
                                case ImageScaleMode.Crop:
                                {
                                    if (e.RawY >= middlePointY)
                                    {
                                        if (!_animationDisabled)
                                        {
                                            view.Animate()?.Y(minY)?.SetDuration(defaultAnimationDuration)?.Start();
                                        }
                                        else
                                        {
                                            view.SetY(minY);
                                        }
                                    }
                                    else
                                    {
                                        if (!_animationDisabled)
                                        {
                                            view.Animate()?.Y(_maxY)?.SetDuration(defaultAnimationDuration)?.Start();
                                        }
                                        else
                                        {
                                            view.SetY(_maxY);
                                        }
                                    }

                                    break;
                                }
                                // X snaps only when released in the right half and is left as is
                                // on the left; Y snaps as in Crop.
                                case ImageScaleMode.Stretch:
                                {
                                    if (e.RawX >= middlePointX)
                                    {
                                        if (!_animationDisabled)
                                        {
                                            view.Animate()?.X(minX)?.SetDuration(defaultAnimationDuration)?.Start();
                                        }
                                        else
                                        {
                                            view.SetX(minX);
                                        }
                                    }

                                    if (e.RawY >= middlePointY)
                                    {
                                        if (!_animationDisabled)
                                        {
                                            view.Animate()?.Y(minY)?.SetDuration(defaultAnimationDuration)?.Start();
                                        }
                                        else
                                        {
                                            view.SetY(minY);
                                        }
                                    }
                                    else
                                    {
                                        if (!_animationDisabled)
                                        {
                                            view.Animate()?.Y(_maxY)?.SetDuration(defaultAnimationDuration)?.Start();
                                        }
                                        else
                                        {
                                            view.SetY(_maxY);
                                        }
                                    }

                                    break;
                                }

                            }

                            // Counts as a click when the view was within 16 px of its Down position
                            // on both axes at release. The position is read before any snap moves
                            // the view.
                            if (isClick)
                            {
                                view.PerformClick();
                            }
                            break;
                        }

                    default:
                        // Other actions, including Cancel, are not handled and return false.
                        return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Used by the fling check; returns 0 when the view or its parent is no longer available.
        /// </summary>
        private int GetParentWidth()
        {
            if (_viewReference.TryGetTarget(out var target) && target.Parent is Android.Views.View parent)
            {
                return parent.Width;
            }
            return 0;
        }

        /// <summary>
        /// Reports a dismissing fling to the FloatView through OnDraggingChanged(true). Does
        /// nothing if the view is gone or is not a FloatView.
        /// </summary>
        private void NotifyDismissed()
        {
            if (_viewReference.TryGetTarget(out var target) && target is FloatView checkboxWrapper)
            {
                checkboxWrapper.OnDraggingChanged(true);
            }
        }

        #endregion

        #region Struct

        /// <summary>
        /// Construction options. OriginX/Y and OffsetX/Y only seed the drag state until the first
        /// Down.
        /// </summary>
        public struct DragSettings
        {
            public float OriginX { get; set; }
            public float OriginY { get; set; }
            public float OffsetX { get; set; }
            public float OffsetY { get; set; }
            public float MinX { get; set; }
            public float MaxY { get; set; }
            public bool AnimationDisabled { get; set; }
            public ImageScaleMode SnapEdge { get; set; }

        }
        #endregion
    }

}
