/*
 * Keeps one floating chat button in the content view of each open activity and makes the copies
 * act as one. Show and Hide switch a shared hidden flag and add or remove buttons. Each new button
 * copies its position, mode, dock and alpha from an existing one. Once events are attached, a
 * change to one button's properties is copied to all the others. Clicks and drag changes from any
 * button are raised again through weak events. Adding and removing views is posted to the main
 * thread, so the dictionary only changes there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using WeakEvent;
using Android.App;
using Android.AccessibilityServices;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Accessibility;
using AndroidX.Core.View;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public class FloatViewManager
    {
        private const string LogTag = "FloatView";
        /// <summary>
        /// Created lazily by Instance on first read, with no locking around the check.
        /// </summary>
        private static FloatViewManager instance;
        /// <summary>
        /// One button per context, keyed by the context it was created for; a context gets a new
        /// entry only after CreateWindow has added the view.
        /// </summary>
        private readonly Dictionary<Context, FloatView> floatViews;
        /// <summary>
        /// Activities of these types never get a button, and fades in them skip animation.
        /// </summary>
        private readonly List<Type> excludedActivityTypes;
        /// <summary>
        /// Badge number given to Show; GetBadgeText turns it into the text shown on buttons.
        /// </summary>
        private int? badgeCount;
        private readonly WeakEventSource<EventArgs> clickedSource;
        private readonly WeakEventSource<bool> visibilityChangedSource;
        /// <summary>
        /// Starts true, so AddWindow does nothing until Show has been called.
        /// </summary>
        private bool isHidden;
        /// <summary>
        /// Task of the fade now running, kept so that a newer fade can complete it.
        /// </summary>
        private TaskCompletionSource<bool> fadeCompletion;

        public static FloatViewManager Instance
        {
            get
            {
                FloatViewManager manager;
                if ((manager = FloatViewManager.instance) == null)
                {
                    manager = new FloatViewManager();
                    FloatViewManager.instance = manager;
                }
                return manager;
            }
        }

        private FloatViewManager()
        {
            this.floatViews = new Dictionary<Context, FloatView>();
            this.excludedActivityTypes = new List<Type>(new[]
            {
                typeof(ActivityHost)
            });
            // WeakEventSource holds subscribers weakly, so subscribing does not keep a subscriber
            // alive.
            this.clickedSource = new WeakEventSource<EventArgs>();
            this.visibilityChangedSource = new WeakEventSource<bool>();
            this.isHidden = true;
        }

        public event EventHandler<EventArgs> Clicked
        {
            add => this.clickedSource.Subscribe(value);
            remove => this.clickedSource.Unsubscribe(value);
        }

        public event EventHandler<bool> VisibilityChanged
        {
            add => this.visibilityChangedSource.Subscribe(value);
            remove => this.visibilityChangedSource.Unsubscribe(value);
        }

        /// <summary>
        /// Another name for VisibilityChanged: handlers added here are subscribed to the same
        /// source.
        /// </summary>
        public event EventHandler<bool> ActiveChanged
        {
            add => this.VisibilityChanged += value;
            remove => this.VisibilityChanged -= value;
        }

        public bool IsShown => this.IsVisible;

        public Task FadeToAsync(float alpha, long? duration) => this.FadeAsync(alpha, duration);

        /// <summary>
        /// The flag and badge are set before AddWindow because AddWindow returns at once while
        /// hidden. A button already in this activity is not recreated; CreateWindow resets its
        /// alpha to 1 and sets its badge again.
        /// </summary>
        public void Show(int? badge)
        {
            Activity activity = null;
            this.isHidden = false;
            this.badgeCount = badge;
            activity = Platform.CurrentActivity;
            if (activity != null)
                this.AddWindow(activity, true);
        }

        public bool IsVisible => !this.isHidden;

        /// <summary>
        /// Setting the flag first makes any AddWindow called after this point return early, even
        /// while the posted removals are still waiting.
        /// </summary>
        public void Hide()
        {
            this.isHidden = true;
            this.RemoveAllWindows();
        }

        /// <summary>
        /// Sets alpha at once on every button when there is no duration or the current activity is
        /// excluded. With a duration, only the current activity's button is animated, and the
        /// returned task ends when that animation ends or a newer fade replaces it.
        /// </summary>
        public async Task FadeAsync(float alpha, long? duration)
        {
            Activity currentActivity = Platform.CurrentActivity;
            if (this.excludedActivityTypes.Contains(currentActivity.GetType()) || !duration.HasValue)
            {
                this.SetAlpha(alpha);
                return;
            }
            // The current activity has no button yet, so there is nothing to animate and the alpha
            // is set at once instead.
            if (!this.floatViews.TryGetValue(currentActivity, out FloatView floatView))
            {
                this.SetAlpha(alpha);
                return;
            }
            // Completed from the Java end action, so the await lasts as long as the animation. If
            // Animate() returns null the chain never starts and the end action never runs. A new
            // fade cancels one still running on the button, and a cancelled animation never runs
            // its end action, so each fade completes the earlier fade's task here; otherwise that
            // task would never finish.
            this.fadeCompletion?.TrySetResult(false);
            var completion = this.fadeCompletion = new TaskCompletionSource<bool>();
            floatView.Animate()?
                .SetStartDelay(0L)?
                .SetDuration(duration.Value)?
                .Alpha(alpha)?
                .WithEndAction(new Java.Lang.Runnable(() => completion.TrySetResult(true)))?
                .Start();
            await completion.Task;
        }

        /// <summary>
        /// The hidden and excluded checks run now, while the view is built later on the main
        /// thread. A context that is not an Activity throws, because a button needs an activity
        /// content view.
        /// </summary>
        public void AddWindow(Context context, bool animate = false)
        {
            if (this.isHidden)
                return;
            if (this.excludedActivityTypes.Contains(context.GetType()))
                return;
            Activity activity = context as Activity;
            if (activity == null)
                throw new ApplicationException(StringTable3.Get(28997));
            MainThread.BeginInvokeOnMainThread(() => this.CreateWindow(activity, context, animate));
        }

        public void RemoveWindow(Context context)
        {
            MainThread.BeginInvokeOnMainThread(() => this.RemoveWindowFromParent(context));
        }

        /// <summary>
        /// Attach and Detach do nothing for a context that has no button yet.
        /// </summary>
        public void Attach(Context context)
        {
            FloatView floatView = this.GetFloatView(context);
            if (floatView == null)
                return;
            this.AttachEvents(floatView);
        }

        public void Detach(Context context)
        {
            FloatView floatView = this.GetFloatView(context);
            if (floatView == null)
                return;
            this.DetachEvents(floatView);
        }

        public void OnActivityCreated(Context context, Bundle bundle)
        {
            FloatView floatView = this.GetFloatView(context);
            if (floatView == null)
                return;
            floatView.SaveState(bundle);
        }

        public void OnActivitySaveInstanceState(Context context, Bundle bundle)
        {
            FloatView floatView = this.GetFloatView(context);
            if (floatView == null)
                return;
            floatView.RestoreState(bundle);
        }

        /// <summary>
        /// Runs on the main thread and throws if the activity has no content view or the layout
        /// can't be inflated.
        /// </summary>
        private void CreateWindow(Activity activity, Context context, bool animate)
        {
            ViewGroup contentView = ActivityExtensions.GetContentView(activity);
            if (contentView == null)
                throw new ArgumentException(StringTable3.Get(29322));

            // A context gets at most one button; a second call only refreshes alpha and badge.
            FloatView existing = this.GetFloatView(context);
            if (existing != null)
            {
                existing.Alpha = 1f;
                existing.BadgeText = this.GetBadgeText();
                return;
            }

            LayoutInflater inflater = LayoutInflater.From(context);
            if (inflater == null)
                throw new ApplicationException(StringTable3.Get(29336));
            FloatView floatView = (FloatView)inflater.Inflate(Resource.Layout.view_float, null);
            if (floatView == null)
                throw new InflateException(StringTable3.Get(29263));
            floatView.IconResource = Resource.Drawable.ic_chat_bubble;
            floatView.BadgeText = this.GetBadgeText();

            // Starts from another button so the new one appears where the user left the others.
            // With none, it starts at x 0, and y is 15 density-independent pixels plus the system
            // dimension.
            FloatView last = this.floatViews.LastOrDefault().Value;
            float x = last == null ? 0f : last.GetX();
            float y = last == null ? DensityExtensions.ToPixels(15f) + this.GetSystemDimension(contentView) : last.GetY();
            float rightEdge = contentView.Width - floatView.Width - ViewMarginExtensions.GetMarginEnd(floatView);
            int half = contentView.Width / 2;
            // Snaps x to an edge. With width 1080, half is 540: x 200 becomes min(200, 0) = 0, the
            // left edge. With x 900 and a right edge of 914, it becomes max(914, 900) = 914.
            x = x < half ? Math.Min(x, 0f) : Math.Max(rightEdge, x);
            ViewDensity mode = last == null ? ViewDensity.Normal : last.Mode;
            ToggleMode dock = last == null ? ToggleMode.Off : last.Dock;
            float alpha = last == null ? 1f : last.Alpha;

            floatView.Dock = dock;
            floatView.Mode = mode;
            floatView.Alpha = alpha;
            floatView.SetX(x);
            floatView.SetY(y);
            var layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            ViewCompat.SetTransitionName(floatView, StringTable3.Get(29219));
            contentView.AddView(floatView, layoutParams);
            // Turning clipping off lets the button draw beyond the content view's bounds.
            contentView.SetClipChildren(false);
            this.floatViews.TryAdd(context, floatView);
            // The animate flag only decides whether handlers are attached here; otherwise Attach
            // must be called before clicks, drags and property syncing reach this manager.
            if (animate)
                this.AttachEvents(floatView);

            // The steps below change the button only when a spoken-feedback accessibility service
            // is enabled.
            AccessibilityManager accessibilityManager = context.GetSystemService(StringTable3.Get(29207)).JavaCast<AccessibilityManager>();
            if (accessibilityManager == null || !accessibilityManager.IsEnabled)
                return;
            IList<AccessibilityServiceInfo> services = accessibilityManager.GetEnabledAccessibilityServiceList(FeedbackFlags.Spoken);
            bool hasServices = services != null && services.Any();
            if (!hasServices || contentView.ChildCount <= 0)
                return;
            // The button no longer takes focus or clicks, and is read after the content's last
            // child, unless that child is the button itself.
            floatView.Focusable = false;
            floatView.FocusableInTouchMode = false;
            floatView.Clickable = false;
            View lastChild = contentView.GetChildAt(contentView.ChildCount - 1);
            int? lastChildId = lastChild == null ? null : lastChild.Id;
            if (lastChildId.HasValue && lastChildId.Value != floatView.Id)
                floatView.AccessibilityTraversalAfter = lastChildId.Value;
        }

        /// <summary>
        /// A badge of 3 gives "3"; a null or zero badge gives null.
        /// </summary>
        private string GetBadgeText()
        {
            if (this.badgeCount.HasValue && this.badgeCount.Value != 0)
                return this.badgeCount.ToString();
            return null;
        }

        /// <summary>
        /// Detaches handlers first, so a disposed view can't raise events into this manager. The
        /// view is disposed only if it still had a parent, but the entry is removed either way.
        /// </summary>
        private void RemoveWindowFromParent(Context context)
        {
            FloatView floatView = this.GetFloatView(context);
            if (floatView == null)
                return;
            this.DetachEvents(floatView);
            if (floatView.Parent is ViewGroup parent)
            {
                parent.RemoveView(floatView);
                floatView.Dispose();
            }
            this.floatViews.Remove(context);
        }

        /// <summary>
        /// Falls back to the application context when the view has none. Returns the pixel size of
        /// a named dimension resource.
        /// </summary>
        private int GetSystemDimension(View view)
        {
            Context context = view.Context;
            if (context == null)
                context = Android.App.Application.Context;
            int identifier = context.Resources.GetIdentifier(StringTable3.Get(28930), StringTable3.Get(28944), StringTable3.Get(28906));
            return context.Resources.GetDimensionPixelSize(identifier);
        }

        private void RemoveAllWindows()
        {
            // A snapshot of the keys. When this already runs on the main thread, the posted
            // removal can run at once and change the dictionary during the loop.
            Context[] contexts = this.floatViews.Keys.ToArray();
            for (int index = 0; index < contexts.Length; index++)
                this.RemoveWindow(contexts[index]);
        }

        /// <summary>
        /// Must be paired with DetachEvents. Attaching twice to one view would subscribe each
        /// handler twice.
        /// </summary>
        private void AttachEvents(FloatView floatView)
        {
            ViewMarginExtensions.SetTouchFeedback(floatView, ImageScaleMode.Fill, true);
            floatView.PropertyChanged += this.OnFloatViewPropertyChanged;
            floatView.DraggingChanged += this.OnDraggingChanged;
            floatView.Click += this.OnClick;
        }

        private void DetachEvents(FloatView floatView)
        {
            ViewMarginExtensions.ClearTouchFeedback(floatView);
            floatView.PropertyChanged -= this.OnFloatViewPropertyChanged;
            floatView.DraggingChanged -= this.OnDraggingChanged;
            floatView.Click -= this.OnClick;
        }

        private FloatView GetFloatView(Context context)
        {
            return this.floatViews.TryGetValue(context, out FloatView floatView) ? floatView : null;
        }

        /// <summary>
        /// Copies the property that changed on the sender to every other button, so all copies stay
        /// alike. Setting a property on a target can raise its own PropertyChanged, which loops
        /// back here.
        /// </summary>
        private void OnFloatViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is FloatView source))
                return;
            foreach (FloatView target in this.floatViews.Values)
            {
                if (sender == target)
                    continue;
                string propertyName = e.PropertyName;
                if (propertyName == null)
                    continue;

                if (propertyName == "X")
                {
                    // X is snapped against the sender's parent width, with the same edge rule
                    // CreateWindow uses, so copies sit on the same side.
                    if (!(source.Parent is View parent))
                        continue;
                    float x = source.GetX();
                    float rightEdge = parent.Width - source.Width - ViewMarginExtensions.GetMarginEnd(source);
                    int half = parent.Width / 2;
                    x = x < half ? Math.Min(x, 0f) : Math.Max(rightEdge, x);
                    target.SetX(x);
                }
                else if (propertyName == "Y")
                    target.SetY(source.GetY());
                else if (propertyName == StringTable3.Get(29626))
                    target.TextTypeface = source.TextTypeface;
                else if (propertyName == StringTable3.Get(29629))
                    target.Alpha = source.Alpha;
                else if (propertyName == StringTable3.Get(28895))
                    target.BadgeText = source.BadgeText;
                else if (propertyName == StringTable3.Get(28884))
                    target.BadgeColor = source.BadgeColor;
                else if (propertyName == StringTable3.Get(28898))
                    target.Mode = source.Mode;
                else if (propertyName == StringTable3.Get(28860))
                    target.IconResource = source.IconResource;
                else if (propertyName == StringTable3.Get(28925))
                    target.Dock = source.Dock;
                else if (propertyName == StringTable3.Get(28878))
                    target.TextColor = source.TextColor;
                else if (propertyName == StringTable3.Get(29654))
                    target.StrokeColor = source.StrokeColor;
                else if (propertyName == StringTable3.Get(28816))
                    target.FillColor = source.FillColor;
            }
        }

        private void SetAlpha(float alpha)
        {
            // A snapshot, as setting Alpha can raise PropertyChanged, whose handler enumerates the
            // dictionary again.
            FloatView[] views = this.floatViews.Values.ToArray();
            for (int index = 0; index < views.Length; index++)
                views[index].Alpha = alpha;
        }

        /// <summary>
        /// VisibilityChanged and ActiveChanged subscribers get the sender's dragging value.
        /// </summary>
        private void OnDraggingChanged(object? sender, bool e)
        {
            this.visibilityChangedSource.Raise(sender, e);
        }

        /// <summary>
        /// Clicked subscribers receive the FloatView that was clicked as sender.
        /// </summary>
        private void OnClick(object? sender, EventArgs e)
        {
            this.clickedSource.Raise(sender, e);
        }
    }
}
