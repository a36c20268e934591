/*
 * Keeps one floating button in each activity that is not excluded, and keeps those copies placed
 * and styled alike. Show enables the feature and attaches a button to the current activity;
 * activities then call AttachView, OnResume, OnPause and DetachView over their lifecycle, and Hide
 * disables and removes every button. Views are stored per activity context in a dictionary. A new
 * button copies position, docking and alpha from a stored one, and property changes raised by a
 * view that has listeners are copied onto all the others. Button taps and visibility changes are
 * re-raised through Clicked and ActiveChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.AccessibilityServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Accessibility;
using AndroidX.Core.View;
using Microsoft.Maui.ApplicationModel;
using WeakEvent;

namespace App.Claims
{
    public class FloatViewManager
    {
        private const string TAG = "FloatView";
        private static FloatViewManager mInstance;

        /// <summary>
        /// Created on first access and reused afterwards; the private constructor leaves this
        /// property as the only way to get a manager.
        /// </summary>
        public static FloatViewManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new FloatViewManager();
                }

                return mInstance;
            }
        }

        /// <summary>
        /// One button per activity, keyed by the context passed to AttachView; the lifecycle
        /// methods, FadeToAsync and the mirroring handler all look views up here.
        /// </summary>
        private readonly Dictionary<Context, FloatView> mAttachedViews = new Dictionary<Context, FloatView>();
        /// <summary>
        /// Activities that never get a button. Matching uses the exact runtime type, so a subclass
        /// of a listed activity is not excluded.
        /// </summary>
        private readonly List<Type> excludedActivities = new List<Type>()
        {
            typeof(LoginActivity)
        };
        /// <summary>
        /// Weak sources let subscribers be collected even though the static instance keeps this
        /// manager alive.
        /// </summary>
        private readonly WeakEventSource<EventArgs> buttonClickedEventSource = new WeakEventSource<EventArgs>();
        private readonly WeakEventSource<bool> floatviewDragingStateChanged = new WeakEventSource<bool>();
        /// <summary>
        /// Starts disabled, so AttachView does nothing until Show has run.
        /// </summary>
        private bool mIsDisabled = true;
        /// <summary>
        /// Turned into badge text as its decimal string: 5 shows "5", while null or 0 shows no
        /// badge.
        /// </summary>
        private int? themeColor;
        /// <summary>
        /// Completion source of the latest animated fade, kept so a newer fade can complete it.
        /// </summary>
        private TaskCompletionSource<bool> fadeCompletion;

        private FloatViewManager()
        {
        }

        public event EventHandler<EventArgs> Clicked
        {
            add => buttonClickedEventSource.Subscribe(value);
            remove => buttonClickedEventSource.Unsubscribe(value);
        }

        public event EventHandler<bool> ActiveChanged
        {
            add => floatviewDragingStateChanged.Subscribe(value);
            remove => floatviewDragingStateChanged.Unsubscribe(value);
        }

        /// <summary>
        /// Reflects the enabled flag only, so it can be true while no button is attached, for
        /// example after Show ran with no current activity.
        /// </summary>
        public bool IsShown => !mIsDisabled;

        /// <summary>
        /// The flag and color are set before attaching because AttachView reads both. A newly
        /// created button gets drag and event listeners at once; an existing one only has its alpha
        /// and badge refreshed.
        /// </summary>
        public void Show(int? aNewThemeColor)
        {
            mIsDisabled = false;
            themeColor = aNewThemeColor;

            Activity currentActivity = Platform.CurrentActivity;
            if (currentActivity != null)
            {
                AttachView(currentActivity, true);
            }
        }

        /// <summary>
        /// The flag is cleared first so AttachView calls made afterwards return at once.
        /// </summary>
        public void Hide()
        {
            mIsDisabled = true;
            DetachAllViews();
        }

        /// <summary>
        /// With an excluded activity in front, without a duration, or when the front activity has
        /// no button, every stored button gets the alpha at once. Otherwise only the front
        /// activity's button is animated, and the task completes when that animation ends or a
        /// later fade replaces it. With no current activity nothing changes.
        /// </summary>
        public async Task FadeToAsync(float aAlpha, long? aDuration)
        {
            if (Platform.CurrentActivity is { } activity)
            {
                if (excludedActivities != null && excludedActivities.Contains(activity.GetType()))
                {
                    ChangeFloatViewsAlpha(aAlpha);
                }
                else
                {
                    if (mAttachedViews != null && aDuration.HasValue && mAttachedViews.TryGetValue(activity, out var floatView))
                    {
                        // A new fade cancels one still running on the button, and a cancelled
                        // animation never runs its end action, so the earlier fade's task is
                        // completed here instead of waiting forever.
                        fadeCompletion?.TrySetResult(false);
                        TaskCompletionSource<bool> waitForAnimationCompletion = fadeCompletion = new TaskCompletionSource<bool>();

                        floatView.Animate()
                         .SetStartDelay(0)
                         .SetDuration(aDuration.Value)
                         .Alpha(aAlpha)
                         .WithEndAction(new Java.Lang.Runnable(() => waitForAnimationCompletion.TrySetResult(true)))
                         .Start();

                        // The task completes when the animation's end action runs, or when a
                        // later fade replaces this one.
                        await waitForAnimationCompletion.Task;
                    }
                    else
                    {
                        ChangeFloatViewsAlpha(aAlpha);
                    }
                }
            }
        }

        /// <summary>
        /// Throws ApplicationException on the calling thread when the context is not an Activity;
        /// the view work itself is posted to the main thread.
        /// </summary>
        public void AttachView(Context activity, bool attachListeners = false)
        {
            if (mIsDisabled || excludedActivities.Contains(activity.GetType()))
            {
                return;
            }

            Activity hostActivity = activity as Activity ?? throw new ApplicationException("There should be an Android.App.Activity context while invoking the Show method");

            MainThread.BeginInvokeOnMainThread(() =>
            {
                ViewGroup viewGroup = ActivityUtils.GetContentView(hostActivity) ?? throw new ArgumentException("Unhandled Error: DecorView is null");

                // An activity that already has a button only gets its alpha reset to 1 and its
                // badge refreshed; no second view is added.
                FloatView floatView = GetFloatView(activity);
                if (floatView != null)
                {
                    floatView.Alpha = 1f;
                    floatView.BadgeText = themeColor.GetValueOrDefault() != 0 ? themeColor.ToString() : null;
                    return;
                }

                LayoutInflater inflater = LayoutInflater.From(activity) ?? throw new ApplicationException(ResourceStrings.GetString(2772));
                floatView = (FloatView)inflater.Inflate(Resource.Layout.FloatView, null) ?? throw new InflateException(ResourceStrings.GetString(2823));
                floatView.IconResId = Resource.Drawable.floatview_image;
                floatView.BadgeText = themeColor.GetValueOrDefault() != 0 ? themeColor.ToString() : null;

                // The new button starts where the entry enumerated last in the dictionary sits, so
                // it appears where the button was left in another activity; with no stored view it
                // starts at x 0, 15 dp plus the status bar height down.
                var lastView = mAttachedViews?.LastOrDefault().Value;
                var x = lastView?.GetX() ?? 0f;
                // For example, if 15 dp converts to 45 px and the status bar is 72 px tall, y
                // starts at 117.
                var y = lastView?.GetY() ?? DisplayExtensions.DpToPixels(15f) + GetStatusBarHeight(viewGroup);
                var maxX = viewGroup.Width - floatView.Width - ViewMarginExtensions.GetEndMargin(floatView);

                // Snaps to an edge: left of the middle x becomes at most 0, otherwise at least
                // maxX. In a 1080 px wide content view, x 300 becomes 0, and x 700 with maxX 944
                // becomes 944.
                x = x < (viewGroup.Width / 2) ? System.Math.Min(x, 0f) : System.Math.Max(maxX, x);
                // Dock position, badge alignment and alpha follow the stored view, or default to
                // Small, Unselected and fully opaque.
                PanelSize floatViewPosition = lastView?.DockPosition ?? PanelSize.Small;
                ItemSelection floatViewBadgeAlignment = lastView?.BadgeAlignment ?? ItemSelection.Unselected;
                var viewAlpha = lastView?.Alpha ?? 1f;

                floatView.BadgeAlignment = floatViewBadgeAlignment;
                floatView.DockPosition = floatViewPosition;
                floatView.Alpha = viewAlpha;
                floatView.SetX(x);
                floatView.SetY(y);
                ViewGroup.LayoutParams layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                ViewCompat.SetTransitionName(floatView, nameof(Resource.Drawable.floatview));
                viewGroup.AddView(floatView, layoutParams);
                // Lets the content view's children draw past their own bounds.
                viewGroup.SetClipChildren(false);

                // TryAdd leaves an existing entry for the same context unchanged.
                mAttachedViews?.TryAdd(activity, floatView);

                // Callers passing false get no drag or handlers here; OnResume adds them later.
                if (attachListeners)
                {
                    SetFloatViewListeners(floatView);
                }

                // The rest only matters when a spoken-feedback service such as a screen reader is
                // enabled; otherwise the method ends here.
                var accessibilityManager = activity.GetSystemService(Context.AccessibilityService) as AccessibilityManager;

                if (accessibilityManager == null || !accessibilityManager.IsEnabled)
                {
                    return;
                }

                var spokenServices = accessibilityManager.GetEnabledAccessibilityServiceList(FeedbackFlags.Spoken);

                if (!(spokenServices?.Any() ?? false) ||
                   viewGroup.ChildCount <= 0)
                {
                    return;
                }

                // With spoken feedback running, the button is taken out of focus and click
                // handling.
                floatView.Focusable = false;
                floatView.FocusableInTouchMode = false;
                floatView.Clickable = false;

                // Places the button after the content view's last child in screen-reader
                // traversal, skipped when that child has the button's own id.
                int? bottomViewId = viewGroup.GetChildAt(viewGroup.ChildCount - 1)?.Id;
                if (bottomViewId != default(int?) && bottomViewId != floatView.Id)
                {
                    floatView.AccessibilityTraversalAfter = bottomViewId.Value;
                }
            });
        }

        /// <summary>
        /// Does nothing for a context without a button. Drag and handlers are removed first; the
        /// view is removed from its parent and disposed only when it has a ViewGroup parent, but
        /// the dictionary entry is dropped either way.
        /// </summary>
        public void DetachView(Context activity)
        {
            MainThread.BeginInvokeOnMainThread(
                () =>
                {
                    FloatView floatView = GetFloatView(activity);
                    if (floatView == null)
                    {
                        return;
                    }

                    RemoveFloatViewListeners(floatView);

                    if (floatView.Parent is ViewGroup parent)
                    {
                        parent.RemoveView(floatView);

                        floatView.Dispose();
                    }

                    mAttachedViews?.Remove(activity);
                });
        }

        /// <summary>
        /// OnResume and OnPause add and remove drag and handlers without touching the view itself,
        /// so only buttons of resumed activities react to touches and push their changes to the
        /// others.
        /// </summary>
        public void OnResume(Context activity)
        {
            FloatView floatView = GetFloatView(activity);
            if (floatView == null)
            {
                return;
            }

            SetFloatViewListeners(floatView);
        }

        public void OnPause(Context activity)
        {
            FloatView floatView = GetFloatView(activity);
            if (floatView == null)
            {
                return;
            }

            RemoveFloatViewListeners(floatView);
        }

        public void RestoreState(Context activity, Bundle state)
        {
            FloatView floatView = GetFloatView(activity);
            if (floatView == null)
            {
                return;
            }

            floatView.SaveState(state);
        }

        public void SaveState(Context activity, Bundle state)
        {
            FloatView floatView = GetFloatView(activity);
            if (floatView == null)
            {
                return;
            }

            floatView.RestoreState(state);
        }

        /// <summary>
        /// Reads the platform's status bar height dimension, using the application context when the
        /// view has none.
        /// </summary>
        private int GetStatusBarHeight(View floatView)
        {
            Context context = floatView.Context;

            if (context == null)
            {
                context = Android.App.Application.Context;
            }

            // A missing resource gives id 0, which makes GetDimensionPixelSize throw
            // Resources.NotFoundException.
            int resourceId = context.Resources.GetIdentifier("android:dimen/status_bar_height", null, null);
            return context.Resources.GetDimensionPixelSize(resourceId);
        }

        private void DetachAllViews()
        {
            // Keys are copied to an array because DetachView can remove entries while the loop
            // runs.
            var contexts = mAttachedViews?.Keys.ToArray();
            for (int i = 0; i < contexts.Length; i++)
            {
                DetachView(contexts[i]);
            }
        }

        /// <summary>
        /// Drag toward the right edge is enabled along with the handlers, and
        /// RemoveFloatViewListeners undoes each one. Calling this twice without a removal in
        /// between subscribes each handler twice, so Clicked would fire twice per tap.
        /// </summary>
        private void SetFloatViewListeners(FloatView floatView)
        {
            ViewMarginExtensions.EnableDrag(floatView, Edge.Right, true);
            floatView.Click += View_Clicked;
            floatView.VisibilityChanged += View_VisibilityChanged;
            floatView.PropertyChanged += View_PropertyChanged;
        }

        private void RemoveFloatViewListeners(FloatView floatView)
        {
            ViewMarginExtensions.DisableDrag(floatView);
            floatView.VisibilityChanged -= View_VisibilityChanged;
            floatView.Click -= View_Clicked;
            floatView.PropertyChanged -= View_PropertyChanged;
        }

        /// <summary>
        /// Returns null for contexts with no stored button, which callers treat as nothing to do.
        /// </summary>
        private FloatView GetFloatView(Context context)
        {
            if (mAttachedViews != null && mAttachedViews.TryGetValue(context, out FloatView floatView))
            {
                return floatView;
            }

            return null;
        }

        /// <summary>
        /// Copies the changed property from the sending button onto every other stored button,
        /// keeping icon, badge, colors, typeface, alpha and position alike across activities.
        /// Unlisted property names are ignored.
        /// </summary>
        private void View_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is FloatView view))
            {
                return;
            }

            foreach (FloatView floatView in mAttachedViews?.Values)
            {
                if (sender != floatView)
                {
                    switch (e.PropertyName)
                    {
                        case nameof(FloatView.IconResId):
                            floatView.IconResId = view.IconResId;
                            break;
                        case nameof(FloatView.BadgeText):
                            floatView.BadgeText = view.BadgeText;
                            break;
                        // X is snapped to an edge instead of copied: with a 1080 px parent, a 120
                        // px view and a 16 px end margin, maxX is 944, so x 300 becomes 0 and x
                        // 700 becomes 944.
                        case "X":
                            {
                                float x;

                                var parent = view.Parent as View;
                                if (parent == null)
                                {
                                    // Skips only this target; the remaining views are still
                                    // updated.
                                    continue;
                                }

                                float viewX = view.GetX();
                                int middle = parent.Width / 2;
                                float maxX = parent.Width - view.Width - ViewMarginExtensions.GetEndMargin(view);

                                if (viewX < middle)
                                {
                                    x = System.Math.Min(viewX, 0);
                                }
                                else
                                {
                                    x = System.Math.Max(maxX, viewX);
                                }

                                viewX = x;

                                floatView.SetX(viewX);
                            }

                            break;
                        // Y is copied unchanged, with no clamping.
                        case "Y":
                            floatView.SetY(view.GetY());
                            break;
                        case nameof(FloatView.DockPosition):
                            floatView.DockPosition = view.DockPosition;
                            break;
                        case nameof(FloatView.BadgeAlignment):
                            floatView.BadgeAlignment = view.BadgeAlignment;
                            break;
                        case nameof(FloatView.FillColor):
                            floatView.FillColor = view.FillColor;
                            break;
                        case nameof(FloatView.StrokeColor):
                            floatView.StrokeColor = view.StrokeColor;
                            break;
                        case nameof(FloatView.TextColor):
                            floatView.TextColor = view.TextColor;
                            break;
                        case nameof(FloatView.BadgeColor):
                            floatView.BadgeColor = view.BadgeColor;
                            break;
                        case nameof(FloatView.TextTypeface):
                            floatView.TextTypeface = view.TextTypeface;
                            break;
                        case "Alpha":
                            floatView.Alpha = view.Alpha;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the alpha directly, with no animation, on every stored button, whichever activity
        /// it belongs to.
        /// </summary>
        private void ChangeFloatViewsAlpha(float alpha)
        {
            if (mAttachedViews == null)
            {
                return;
            }

            var views = mAttachedViews?.Values.ToArray();
            for (int i = 0; i < views.Length; i++)
            {
                views[i].Alpha = alpha;
            }
        }

        /// <summary>
        /// Re-raises the view's visibility change as ActiveChanged, with the view as sender.
        /// </summary>
        private void View_VisibilityChanged(object sender, bool e)
        {
            floatviewDragingStateChanged.Raise(sender, e);
        }

        /// <summary>
        /// Re-raises a tap to Clicked subscribers, with the tapped view as sender.
        /// </summary>
        private void View_Clicked(object sender, EventArgs e)
        {
            buttonClickedEventSource.Raise(sender, e);
        }
    }
}
