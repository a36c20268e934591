/*
 * Builds the look and motion of a popup view on Android: a tinted background that may carry an
 * arrow, scale-and-fade animators for showing and hiding, and a helper for screen bounds.
 * BackgroundHelper.ApplyBackground reads a BackgroundSpec and picks one arrow drawable from its
 * Edge, its Side and the text direction of the default locale, which LocaleDirection works out. It
 * then tints a mutated copy of that drawable and sets it as the view's background. PopupAnimator
 * returns animators that are not yet started; Popout routes the animation's end through
 * PopoutState, which hides the view and then calls the caller's ActionAnimatorListener.
 */
namespace App.Claims
{
    using Android.Animation;
    using Java.Interop;
    using Android.Runtime;
    using System;
    using Android.Views;

    /// <summary>
    /// Adapts a .NET Action to Java's animator listener interface. Only the end callback does
    /// anything; the start, repeat and cancel callbacks are ignored.
    /// </summary>
    public class ActionAnimatorListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
    {
        /// <summary>
        /// Can be null: the handle constructor never sets it, and OnAnimationEnd then does nothing.
        /// </summary>
        private readonly System.Action onEnd;

        public ActionAnimatorListener(System.Action onEnd)
            : base()
        {
            this.onEnd = onEnd;
            return;
        }

        /// <summary>
        /// Used by the Java interop layer when a managed peer is built for an existing Java object.
        /// No end action is attached.
        /// </summary>
        public ActionAnimatorListener(nint handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            return;
        }

        public void OnAnimationCancel(Android.Animation.Animator animation)
        {
            return;
        }

        public void OnAnimationEnd(Android.Animation.Animator animation)
        {
            System.Action action;

            action = onEnd;
            if ((action == null ? 0 : 1) == 0)
            {
                return;
            }
            action.Invoke();
            return;
        }

        public void OnAnimationRepeat(Android.Animation.Animator animation)
        {
            return;
        }

        public void OnAnimationStart(Android.Animation.Animator animation)
        {
            return;
        }
    }
    /// <summary>
    /// Snapshots a view's bounds in screen pixels when it is constructed. It does not track later
    /// layout changes.
    /// </summary>
    public class ViewLocation
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        /// <summary>
        /// Example: a screen location of (100, 200) with Width 50 and Height 30 gives Left 100,
        /// Right 150, Top 200 and Bottom 230. Before layout, Width and Height are 0, so Right
        /// equals Left and Bottom equals Top.
        /// </summary>
        public ViewLocation(Android.Views.View view)
            : base()
        {
            int[] location;

            location = new int[2];
            view.GetLocationOnScreen(location);
            Left = location[0];
            Right = Left + view.Width;
            Top = location[1];
            Bottom = Top + view.Height;
        }
    }
    public class PopupAnimator : IPopupAnimator
    {
        /// <summary>
        /// Sets Alpha to 0 and makes the view Visible before building the animator, so the view
        /// starts hidden and fades in rather than flashing at full opacity. The returned animator
        /// is not started; the caller must start it. Each of the three properties, whose names come
        /// from the string table, runs from 0 to 1. The overshoot interpolator passes the end value
        /// and then settles back.
        /// </summary>
        public Android.Animation.ObjectAnimator Popup(Android.Views.View view, long duration)
        {
            view.Alpha = 0f;
            view.Visibility = ViewStates.Visible;

            var animator = ObjectAnimator.OfPropertyValuesHolder(view, PropertyValuesHolder.OfFloat(StringTable3.Get(28200), 0f, 1f),
                                                                 PropertyValuesHolder.OfFloat(StringTable3.Get(28194), 0f, 1f),
                                                                 PropertyValuesHolder.OfFloat(StringTable3.Get(28219), 0f, 1f));
            animator.SetDuration(duration);
            animator.SetInterpolator(new Android.Views.Animations.OvershootInterpolator());

            return animator;
        }

        /// <summary>
        /// Animates the three properties from 1 to 0, with an interpolator that first pulls back,
        /// then overshoots. The caller's listener is not added to the animator directly. It is
        /// stored in PopoutState and called only after the view has been set to Gone. The returned
        /// animator is not started.
        /// </summary>
        public Android.Animation.ObjectAnimator Popout(Android.Views.View view, long duration, ActionAnimatorListener listener)
        {
            var state = new PopupAnimator.PopoutState();
            state.Target = view;
            state.Listener = listener;
            state.Animator = ObjectAnimator.OfPropertyValuesHolder(state.Target, PropertyValuesHolder.OfFloat(StringTable3.Get(29180), 1f, 0f),
                                                                   PropertyValuesHolder.OfFloat(StringTable3.Get(29150), 1f, 0f), 
                                                                   PropertyValuesHolder.OfFloat(StringTable3.Get(29048), 1f, 0f));
            state.Animator.SetDuration(duration);
            state.Animator.SetInterpolator(new Android.Views.Animations.AnticipateOvershootInterpolator());
            // Android calls the end callback after a cancel as well, so the view is hidden whether
            // the animation finishes or is cancelled.
            state.Animator.AddListener(new ActionAnimatorListener(new System.Action(state.HideAndNotify)));

            return state.Animator;
        }

        /// <summary>
        /// Holds the view, the caller's listener and the animator for the end callback. Animator
        /// must be assigned before the animation ends, so that the listener receives the same
        /// animator instance.
        /// </summary>
        private sealed class PopoutState
        {
            public Android.Views.View Target;
            public ActionAnimatorListener Listener;
            public Android.Animation.ObjectAnimator Animator;

            public PopoutState()
            {
                return;
            }

            internal void HideAndNotify()
            {
                // Hides the view before notifying the listener, so the listener's action already
                // sees it Gone. Gone also removes the view from layout, which a zero scale alone
                // would not do.
                Target.Visibility = ViewStates.Gone;
                ActionAnimatorListener listener;

                listener = Listener;
                if ((listener == null ? 0 : 1) == 0)
                {
                    return;
                }
                listener.OnAnimationEnd(Animator);
                return;
            }
        }
    }
    public static class LocaleDirection
    {
        public static bool IsRtl()
        {
            return IsRtl(Java.Util.Locale.Default);
        }

        /// <summary>
        /// Uses the directionality of the first character of the locale's display name. Java
        /// defines values 1 and 2 as right-to-left and right-to-left Arabic, so any other class,
        /// such as left-to-right or a weak character, counts as not RTL.
        /// </summary>
        private static bool IsRtl(Java.Util.Locale locale)
        {
            bool isRtl;
            int directionality;

            directionality = Java.Lang.Character.GetDirectionality(locale.DisplayName.ToCharArray()[0]);
            isRtl = directionality == 1 || directionality == 2;
            return isRtl;
        }
    }
    public class BackgroundHelper
    {
        /// <summary>
        /// A spec with no anchor gets the plain drawable with no arrow, whatever its Edge or Side.
        /// Otherwise Edge picks a helper. If Edge matches no case, the method returns and the
        /// view's background is left as it was.
        /// </summary>
        public static void ApplyBackground(Android.Views.View view, BackgroundSpec spec)
        {
            int notFull;

            if (spec.HasNoAnchor())
            {
                notFull = 0;
            }
            else
            {
                notFull = 1;
            }
            if (notFull == 0)
            {
                ApplyFullBackground(view, spec.BackgroundColor);
                return;
            }
            switch (spec.Edge)
            {
            case BackgroundSpec.BackgroundEdge.Top:
                {
                    ApplyFirstEdgeBackground(view, spec);
                    return;
                }
            case BackgroundSpec.BackgroundEdge.Bottom:
                {
                    ApplySecondEdgeBackground(view, spec);
                    return;
                }
            case BackgroundSpec.BackgroundEdge.Start:
                {
                    ApplyThirdEdgeBackground(view, spec.BackgroundColor);
                    return;
                }
            case BackgroundSpec.BackgroundEdge.End:
                {
                    ApplyFourthEdgeBackground(view, spec.BackgroundColor);
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Top edge uses the "down" drawables. Start and End swap under RTL: for example, Start
        /// gives down_left in a left-to-right locale and down_right in a right-to-left one. Center
        /// ignores direction. If Side matches no case, no background is set.
        /// </summary>
        private static void ApplyFirstEdgeBackground(Android.Views.View view, BackgroundSpec spec)
        {
            switch (spec.Side)
            {
            case BackgroundSpec.BackgroundSide.Center:
                {
                    SetTintedBackground(view, Resource.Drawable.tooltip_arrow_down, spec.BackgroundColor);
                    return;
                }
            case BackgroundSpec.BackgroundSide.Start:
                {
                    Android.Views.View target;
                    int notRtl;

                    target = view;
                    if (LocaleDirection.IsRtl())
                    {
                        notRtl = 0;
                    }
                    else
                    {
                        notRtl = 1;
                    }
                    SetTintedBackground(target, notRtl != 0 ? Resource.Drawable.tooltip_arrow_down_left : Resource.Drawable.tooltip_arrow_down_right, spec.BackgroundColor);
                    return;
                }
            case BackgroundSpec.BackgroundSide.End:
                {
                    Android.Views.View target;
                    int notRtl;

                    target = view;
                    if (LocaleDirection.IsRtl())
                    {
                        notRtl = 0;
                    }
                    else
                    {
                        notRtl = 1;
                    }
                    SetTintedBackground(target, notRtl != 0 ? Resource.Drawable.tooltip_arrow_down_right : Resource.Drawable.tooltip_arrow_down_left, spec.BackgroundColor);
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Bottom edge mirrors the top edge with the "up" drawables: Center gives arrow_up, and
        /// Start and End pick left or right by text direction in the same way. If Side matches no
        /// case, no background is set.
        /// </summary>
        private static void ApplySecondEdgeBackground(Android.Views.View view, BackgroundSpec spec)
        {
            switch (spec.Side)
            {
            case BackgroundSpec.BackgroundSide.Center:
                {
                    SetTintedBackground(view, Resource.Drawable.tooltip_arrow_up, spec.BackgroundColor);
                    return;
                }
            case BackgroundSpec.BackgroundSide.Start:
                {
                    Android.Views.View target;
                    int notRtl;

                    target = view;
                    if (LocaleDirection.IsRtl())
                    {
                        notRtl = 0;
                    }
                    else
                    {
                        notRtl = 1;
                    }
                    SetTintedBackground(target, notRtl != 0 ? Resource.Drawable.tooltip_arrow_up_left : Resource.Drawable.tooltip_arrow_up_right, spec.BackgroundColor);
                    return;
                }
            case BackgroundSpec.BackgroundSide.End:
                {
                    Android.Views.View target;
                    int notRtl;

                    target = view;
                    if (LocaleDirection.IsRtl())
                    {
                        notRtl = 0;
                    }
                    else
                    {
                        notRtl = 1;
                    }
                    SetTintedBackground(target, notRtl != 0 ? Resource.Drawable.tooltip_arrow_up_right : Resource.Drawable.tooltip_arrow_up_left, spec.BackgroundColor);
                    return;
                }
            }

            return;
        }

        /// <summary>
        /// Start edge ignores Side and uses only the side-pointing drawables: tooltip_arrow_right
        /// when left-to-right, and tooltip_arrow_left when right-to-left.
        /// </summary>
        private static void ApplyThirdEdgeBackground(Android.Views.View view, int tint)
        {
            Android.Views.View target;
            int notRtl;

            target = view;
            if (LocaleDirection.IsRtl())
            {
                notRtl = 0;
            }
            else
            {
                notRtl = 1;
            }
            SetTintedBackground(target, notRtl != 0 ? Resource.Drawable.tooltip_arrow_right : Resource.Drawable.tooltip_arrow_left, tint);
            return;
        }

        /// <summary>
        /// End edge is the mirror of Start: tooltip_arrow_left when left-to-right, and
        /// tooltip_arrow_right when right-to-left.
        /// </summary>
        private static void ApplyFourthEdgeBackground(Android.Views.View view, int tint)
        {
            Android.Views.View target;
            int notRtl;

            target = view;
            if (LocaleDirection.IsRtl())
            {
                notRtl = 0;
            }
            else
            {
                notRtl = 1;
            }
            SetTintedBackground(target, notRtl != 0 ? Resource.Drawable.tooltip_arrow_left : Resource.Drawable.tooltip_arrow_right, tint);
            return;
        }

        private static void ApplyFullBackground(Android.Views.View view, int tint)
        {
            SetTintedBackground(view, Resource.Drawable.tooltip_no_arrow, tint);
            return;
        }

        /// <summary>
        /// Every branch of ApplyBackground ends here, so tinting and assignment happen in one place
        /// for all arrow cases.
        /// </summary>
        private static void SetTintedBackground(Android.Views.View view, int drawableId, int tint)
        {
            Android.Graphics.Drawables.Drawable drawable;

            drawable = GetTintedDrawable(view.Context, drawableId, tint);
            SetBackground(view, drawable);
            return;
        }

        private static void SetBackground(Android.Views.View view, Android.Graphics.Drawables.Drawable drawable)
        {
            // If GetTintedDrawable returned null, this assigns null and the view is left with no
            // background.
            view.Background = drawable;
            return;
        }

        /// <summary>
        /// Loads the drawable with no theme.
        /// </summary>
        private static Android.Graphics.Drawables.Drawable GetTintedDrawable(Android.Content.Context context, int drawableId, int tint)
        {
            Android.Graphics.Drawables.Drawable drawable;
            int missing;

            drawable = context.Resources.GetDrawable(drawableId, null);
            if (drawable != null)
            {
                missing = 0;
            }
            else
            {
                missing = 1;
            }
            if (missing == 0)
            {
                // Mutate gives this drawable its own state before tinting. Without it, the tint
                // could carry over to other drawables loaded from the same resource, such as other
                // popups showing the same arrow.
                drawable = drawable.Mutate();
                drawable.SetTint(tint);
            }
            return drawable;
        }
    }
}
