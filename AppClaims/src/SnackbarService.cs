/*
 * Shows a custom Material bottom bar with a message, an optional clickable action phrase inside
 * the message and an optional close button, and can show it again on another activity.
 * SnackbarService first stores the content through ShowMessage or ShowMessageWithDetail, which
 * also drop any current bar and remember the current activity. ShowIfEnabled then builds and shows
 * the bar on the main thread. CustomSnackbar reports its lifecycle through its Dismissed event,
 * which the service turns into the _isShown flag, disposal of the bar and the dismissed callback.
 * Activity messages from the shared messenger decide whether a persistent, indefinite bar comes
 * back on a newly reached activity.
 */
namespace App.Claims {
    public class SnackbarService : System.IDisposable {
        /// <summary>
        /// Wraps the inflated layout in a Material transient bar and listens for window insets on
        /// the parent to stay clear of the system bars. It turns close clicks, action clicks and
        /// dismissals into one Dismissed event carrying a TargetEventArgs. Instances come from
        /// CreateWithText or CreateWithAction, because the constructor that wires the callbacks is
        /// private.
        /// </summary>
        private sealed class CustomSnackbar : Google.Android.Material.Snackbar.BaseTransientBottomBar, AndroidX.Core.View.IOnApplyWindowInsetsListener {
            private CustomSnackbar.DismissCallback _dismissCallback;
            private Android.Widget.TextView _closeButton;
            private Android.Widget.TextView _messageView;
            private System.Action _action;
            private System.Action _closeAction;
            /// <summary>
            /// Set by either click handler before Dismiss, so the resulting event carries
            /// (SortOption)4 instead of (SortOption)0.
            /// </summary>
            private bool _actionInvoked;
            /// <summary>
            /// Set in Dispose; afterwards Dismiss skips the base call and inset updates are
            /// ignored.
            /// </summary>
            private bool _isDisposed;
            /// <summary>
            /// Fades the content view in and out while the base class animates the bar itself.
            /// </summary>
            private class ContentViewCallback : Java.Lang.Object, Google.Android.Material.Snackbar.IContentViewCallback {
                private Android.Views.View _content;
                public ContentViewCallback(Android.Views.View content) {
                    _content = content;
                }
                /// <summary>
                /// Releases the managed wrapper of the content view kept for the animations.
                /// </summary>
                protected override void Dispose(bool disposing) {
                    _content?.Dispose();
                    _content = null;
                    base.Dispose(disposing);
                }
                public void AnimateContentIn(int delay, int duration) {
                    _content.Alpha = 0f;
                    // Alpha is reset to 0 first so the fade starts from invisible; the start is
                    // held 10 ms past the given delay.
                    _content.Animate().Alpha(1f).SetDuration(duration).SetStartDelay(delay + 10).Start();
                }
                public void AnimateContentOut(int delay, int duration) {
                    _content.Alpha = 1f;
                    _content.Animate().Alpha(0f).SetDuration(duration).Start();
                }
                /// <summary>
                /// Used by the Java binding runtime to wrap an existing Java object; _content stays
                /// null on this path.
                /// </summary>
                public ContentViewCallback(nint handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) {
                }
            }
            /// <summary>
            /// Forwards the Material OnDismissed notification, with its dismiss reason code, as a
            /// managed event before the base handling runs.
            /// </summary>
            private class DismissCallback : Google.Android.Material.Snackbar.BaseTransientBottomBar.BaseCallback {
                public event System.EventHandler<int> Dismissed;
                public DismissCallback() {
                }
                public override void OnDismissed(Java.Lang.Object transientBottomBar, int dismissEvent) {
                    Dismissed?.Invoke(transientBottomBar, dismissEvent);
                    base.OnDismissed(transientBottomBar, dismissEvent);
                }
                public DismissCallback(nint handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) {
                }
            }
            /// <summary>
            /// Raised with Alphabetical from Show, and with (SortOption)4 or (SortOption)0 from
            /// Dismiss and from the Material dismiss callback; the service reads these values in
            /// OnSnackbarStateChanged.
            /// </summary>
            public event System.EventHandler<TargetEventArgs> Dismissed;
            private CustomSnackbar(Android.Views.ViewGroup parent, Android.Views.View content, Google.Android.Material.Snackbar.IContentViewCallback contentViewCallback) : base(parent, content, contentViewCallback) {
                // The content fills the parent's width and wraps its height; a layout pass is
                // requested so the new parameters take effect.
                content.LayoutParameters = new Android.Widget.FrameLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
                View.RequestLayout();
                _dismissCallback = new CustomSnackbar.DismissCallback();
                AddCallback(_dismissCallback);
                // The bar listens to the parent's insets, so each inset pass moves it through
                // UpdateBottomMargin.
                AndroidX.Core.View.ViewCompat.SetOnApplyWindowInsetsListener(parent, this);
                _dismissCallback.Dismissed += OnCallbackDismissed;
            }
            public CustomSnackbar(nint handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) {
            }
            private Android.Widget.TextView CloseButton {
                // Unhooks the previous button before hooking the new one, so a button never
                // carries two click handlers from this bar; a null value throws when the handler
                // is attached.
                set {
                    if (_closeButton != null) {
                        _closeButton.Click -= OnCloseClicked;
                    }
                    _closeButton = value;
                    _closeButton.Click += OnCloseClicked;
                }
            }
            private Android.Widget.TextView MessageView {
                get {
                    return _messageView;
                }
                // Replacing the message view strips clickable spans from the old one and disposes
                // its wrapper before storing the new one; the first assignment only stores.
                set {
                    if (_messageView != null) {
                        SpannableTextExtensions.RemoveClickableSpans(_messageView);
                        _messageView?.Dispose();
                        _messageView = null;
                    }
                    _messageView = value;
                }
            }
            /// <summary>
            /// Returns null when the current activity is destroyed or its content frame is missing,
            /// so callers must check. Otherwise it inflates the layout against the activity's
            /// content frame without attaching it, since the base bar adds the view when shown.
            /// </summary>
            public static CustomSnackbar CreateWithText(string message, int duration, string closeText, System.Action closeAction) {
                Android.App.Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (IsActivityDestroyed(activity)) {
                    return null;
                }
                Android.Views.View content = activity?.Window?.FindViewById<Android.Views.View>(Android.Resource.Id.Content);
                if (content == null) {
                    return null;
                }
                Android.Views.ViewGroup parent = (Android.Views.ViewGroup)content;
                Android.Views.View view = Android.Views.LayoutInflater.From(content.Context).Inflate(Resource.Layout.snack_bar_layout, parent, false);
                view.FindViewById<Android.Widget.TextView>(Resource.Id.message_text).Text = message;
                // An indefinite bar without close text would have no way to be closed, so a
                // default text from the app's resources is used.
                if (duration == LengthIndefinite && string.IsNullOrEmpty(closeText)) {
                    closeText = activity.GetString(2131952215);
                }
                if (!string.IsNullOrWhiteSpace(closeText)) {
                    // Replaces one fixed string-table entry with another inside the close text
                    // when it occurs.
                    closeText = closeText.Contains(StringTable3.GetString(28794)) ? closeText.Replace(StringTable3.GetString(28794), StringTable3.GetString(28763)) : closeText;
                }
                Android.Widget.TextView closeButton = view.FindViewById<Android.Widget.TextView>(Resource.Id.action_text);
                closeButton.Text = closeText;
                // Empty or whitespace close text hides the button entirely rather than leaving an
                // empty tappable area.
                closeButton.Visibility = string.IsNullOrWhiteSpace(closeText) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                CustomSnackbar.ContentViewCallback contentViewCallback = new CustomSnackbar.ContentViewCallback(view);
                CustomSnackbar snackbar = new CustomSnackbar(parent, view, contentViewCallback);
                snackbar.SetDuration(duration);
                snackbar.CloseButton = closeButton;
                // The bar's own background is made transparent, leaving the look to the inflated
                // layout.
                Android.Graphics.Color background = new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(content.Context, Android.Resource.Color.Transparent));
                snackbar.View.Background = new Android.Graphics.Drawables.ColorDrawable(background);
                snackbar._closeAction = closeAction;
                return snackbar;
            }
            /// <summary>
            /// Same steps as CreateWithText, plus the message view is kept so SetAction can turn
            /// actionText inside the message into a clickable span that runs action and dismisses
            /// the bar.
            /// </summary>
            public static CustomSnackbar CreateWithAction(string message, string actionText, int duration, string closeText, System.Action action, System.Action closeAction) {
                Android.App.Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (IsActivityDestroyed(activity)) {
                    return null;
                }
                Android.Views.View content = activity != null ? activity.Window.FindViewById<Android.Views.View>(Android.Resource.Id.Content) : null;
                if (content == null) {
                    return null;
                }
                Android.Views.ViewGroup parent = (Android.Views.ViewGroup)content;
                Android.Views.View view = Android.Views.LayoutInflater.From(content.Context).Inflate(Resource.Layout.snack_bar_layout, parent, false);
                Android.Widget.TextView messageView = view.FindViewById<Android.Widget.TextView>(Resource.Id.message_text);
                messageView.Text = message;
                if (duration == LengthIndefinite && string.IsNullOrEmpty(closeText)) {
                    closeText = activity.GetString(2131952215);
                }
                if (!string.IsNullOrWhiteSpace(closeText)) {
                    closeText = closeText.Contains(StringTable3.GetString(29649)) ? closeText.Replace(StringTable3.GetString(29649), StringTable3.GetString(29604)) : closeText;
                }
                Android.Widget.TextView closeButton = view.FindViewById<Android.Widget.TextView>(Resource.Id.action_text);
                // The close button's text and visibility are set only when the layout contains it.
                if (closeButton != null) {
                    closeButton.Text = closeText;
                    closeButton.Visibility = string.IsNullOrWhiteSpace(closeText) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                }
                CustomSnackbar.ContentViewCallback contentViewCallback = new CustomSnackbar.ContentViewCallback(view);
                CustomSnackbar snackbar = new CustomSnackbar(parent, view, contentViewCallback);
                snackbar.SetDuration(duration);
                snackbar.CloseButton = closeButton;
                snackbar.MessageView = messageView;
                snackbar.SetAction(actionText, action);
                Android.Graphics.Color background = new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(content.Context, Android.Resource.Color.Transparent));
                snackbar.View.Background = new Android.Graphics.Drawables.ColorDrawable(background);
                snackbar._closeAction = closeAction;
                return snackbar;
            }
            /// <summary>
            /// After the base show, the event is raised with Alphabetical; OnSnackbarStateChanged
            /// maps that value to _isShown = true.
            /// </summary>
            public override void Show() {
                base.Show();
                Dismissed?.Invoke(this, new TargetEventArgs(SortOption.Alphabetical));
            }
            /// <summary>
            /// After Dispose the base dismiss is skipped, but the event is still raised so the
            /// service learns the outcome.
            /// </summary>
            public override void Dismiss() {
                if (!_isDisposed) {
                    base.Dismiss();
                }
                Dismissed?.Invoke(this, new TargetEventArgs((SortOption)(_actionInvoked ? 4 : 0)));
            }
            /// <summary>
            /// Detaches and releases the close button, message view and dismiss callback before the
            /// base disposal; the flag makes later Dismiss and inset calls skip the native work.
            /// </summary>
            protected override void Dispose(bool disposing) {
                if (_closeButton != null) {
                    _closeButton.Dispose();
                    _closeButton = null;
                }
                if (_messageView != null) {
                    SpannableTextExtensions.RemoveClickableSpans(_messageView);
                    _messageView.Dispose();
                    _messageView = null;
                }
                if (_dismissCallback != null) {
                    _dismissCallback.Dismissed -= OnCallbackDismissed;
                    _dismissCallback.Dispose();
                    _dismissCallback = null;
                }
                _isDisposed = true;
                base.Dispose(disposing);
            }
            /// <summary>
            /// The close callback runs before the bar is dismissed, and the flag makes the
            /// resulting event carry (SortOption)4.
            /// </summary>
            private void OnCloseClicked(object sender, System.EventArgs e) {
                _actionInvoked = true;
                _closeAction?.Invoke();
                Dismiss();
            }
            private void SetAction(string actionText, System.Action action) {
                _action = action;
                // The link color comes from an app color resource; OnActionClicked becomes the
                // span's click handler.
                Android.Graphics.Color linkColor = new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, 2131100787));
                SpannableTextExtensions.SetClickableText(MessageView, actionText, linkColor, OnActionClicked, "");
            }
            private void OnActionClicked() {
                _actionInvoked = true;
                _action?.Invoke();
                Dismiss();
            }
            /// <summary>
            /// Material may dismiss the bar itself, for example on timeout or swipe; the reason
            /// code is not used and the event is raised the same way as from Dismiss.
            /// </summary>
            private void OnCallbackDismissed(object sender, int dismissEvent) {
                Dismissed?.Invoke(this, new TargetEventArgs((SortOption)(_actionInvoked ? 4 : 0)));
            }
            /// <summary>
            /// A null activity counts as not destroyed here; callers then return null when no
            /// content view is found. Reading IsDestroyed on a disposed wrapper throws
            /// ObjectDisposedException, which is treated as destroyed.
            /// </summary>
            private static bool IsActivityDestroyed(Android.App.Activity activity) {
                try {
                    if (activity != null && activity.IsDestroyed) {
                        return true;
                    }
                } catch (System.ObjectDisposedException) {
                    return true;
                }
                return false;
            }
            public AndroidX.Core.View.WindowInsetsCompat OnApplyWindowInsets(Android.Views.View view, AndroidX.Core.View.WindowInsetsCompat insets) {
                // The bottom system-bar inset becomes the bar's bottom margin, so a 48 px
                // navigation bar gives a 48 px margin; the insets are returned unchanged.
                int bottomInset = WindowInsetsExtensions.GetSystemBarsBottomInset(insets);
                UpdateBottomMargin(bottomInset);
                return insets;
            }
            private void UpdateBottomMargin(int bottomInset) {
                if (_isDisposed) {
                    return;
                }
                // Only margin-capable layout parameters are changed; assigning them back makes
                // Android lay the view out again.
                Android.Views.ViewGroup.MarginLayoutParams layoutParams = View.LayoutParameters as Android.Views.ViewGroup.MarginLayoutParams;
                if (layoutParams != null) {
                    layoutParams.BottomMargin = bottomInset;
                    View.LayoutParameters = layoutParams;
                }
            }
        }
        private CustomSnackbar _snackbar;
        private System.Action _closeAction;
        private System.Action _action;
        private System.Action _dismissedAction;
        private string _message;
        private string _actionText;
        private int _duration;
        private string _closeText;
        /// <summary>
        /// When set, ShowIfEnabled does not rebuild a bar already on screen, and the bar may be
        /// restored on a new activity.
        /// </summary>
        private bool _isPersistent;
        private bool _isShown;
        /// <summary>
        /// Decided on a Backward activity message and cleared by DismissSnackbar; it gates
        /// re-showing in OnActivityReference.
        /// </summary>
        private bool _shouldRestore;
        /// <summary>
        /// Held weakly so the service does not keep a finished activity alive; it identifies the
        /// activity the content was stored for.
        /// </summary>
        private System.WeakReference<Android.App.Activity> _activity;
        public SnackbarService() {
            // Registers for activity messages on the shared messenger, resolved from the container
            // on first use; Dispose unregisters.
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<ActivityReferenceMessage>(Messenger.Value, this, OnActivityReference);
        }
        public string Message {
            get {
                return _message;
            }
        }
        /// <summary>
        /// An action needs both a non-empty text and a delegate; otherwise the plain text bar is
        /// built.
        /// </summary>
        private bool HasAction {
            get {
                return !string.IsNullOrEmpty(_actionText) && _action != null;
            }
        }
        /// <summary>
        /// Only stores the content and drops any current bar without going through the service's
        /// dismissal handling; nothing appears until ShowIfEnabled. Clearing the action fields
        /// makes HasAction false.
        /// </summary>
        public void ShowMessage(string message, string closeText, int duration, System.Action closeAction, System.Action dismissedAction, bool isPersistent) {
            _message = message;
            _actionText = null;
            _action = null;
            _duration = duration;
            _closeAction = closeAction;
            _closeText = closeText;
            _isPersistent = isPersistent;
            _dismissedAction = dismissedAction;
            if (_snackbar != null) {
                _snackbar.Dismissed -= OnSnackbarStateChanged;
                _snackbar.Dismiss();
                _snackbar.Dispose();
                _snackbar = null;
            }
            _activity = new System.WeakReference<Android.App.Activity>(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
        }
        /// <summary>
        /// Like ShowMessage but with an action phrase; _dismissedAction keeps whatever value it
        /// already had.
        /// </summary>
        public void ShowMessageWithDetail(string message, string actionText, string closeText, int duration, System.Action action, System.Action closeAction, bool isPersistent) {
            _message = message;
            _duration = duration;
            _closeAction = closeAction;
            _actionText = actionText;
            _closeText = closeText;
            _action = action;
            _isPersistent = isPersistent;
            if (_snackbar != null) {
                _snackbar.Dismissed -= OnSnackbarStateChanged;
                _snackbar.Dismiss();
                _snackbar.Dispose();
                _snackbar = null;
            }
            _activity = new System.WeakReference<Android.App.Activity>(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
        }
        /// <summary>
        /// A persistent bar that is already shown is left alone; in every other case the bar is
        /// rebuilt from the stored content.
        /// </summary>
        public void ShowIfEnabled() {
            if (_isPersistent && _isShown) {
                return;
            }
            ShowSnackbar();
        }
        /// <summary>
        /// Dismissal is routed to the main thread, where the views are touched.
        /// </summary>
        public void Dismiss2() {
            RunOnMainThread(DismissSnackbar);
        }
        /// <summary>
        /// Dispose(false) releases nothing; all cleanup happens on the disposing path.
        /// </summary>
        ~SnackbarService() {
            Dispose(false);
        }
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// A Backward message records whether the bar should come back: a persistent, indefinite
        /// bar shown on the message's activity sets _shouldRestore true, while a timed bar sets it
        /// false. Any other message for a different activity, unless it is an ActivityHost, stores
        /// the saved content again, which repoints _activity to the current activity, and shows the
        /// bar there.
        /// </summary>
        private void OnActivityReference(object recipient, ActivityReferenceMessage message) {
            if (message.Activity == null) {
                return;
            }
            if (message.Callback == AnimationDirection.Backward) {
                if (_activity != null && _activity.TryGetTarget(out Android.App.Activity shownActivity)) {
                    _shouldRestore = shownActivity == message.Activity && _isShown && _isPersistent && _duration == Google.Android.Material.Snackbar.BaseTransientBottomBar.LengthIndefinite;
                }
                return;
            }
            // No re-show for the activity the content already belongs to.
            if (_activity != null && _activity.TryGetTarget(out Android.App.Activity currentActivity) && currentActivity == message.Activity) {
                return;
            }
            if (typeof(ActivityHost) != message.Activity.GetType() && _shouldRestore) {
                if (HasAction) {
                    ShowMessageWithDetail(_message, _actionText, _closeText, _duration, _action, _closeAction, _isPersistent);
                } else {
                    ShowMessage(_message, _closeText, _duration, _closeAction, _dismissedAction, _isPersistent);
                }
                ShowSnackbar();
            }
        }
        /// <summary>
        /// Alphabetical marks the bar as shown; Oldest marks it hidden, disposes it and runs the
        /// dismissed callback; any other value only runs the callback.
        /// </summary>
        private void OnSnackbarStateChanged(object sender, TargetEventArgs e) {
            if (e.Target == SortOption.Alphabetical) {
                _isShown = true;
                return;
            }
            if (e.Target == SortOption.Oldest) {
                _isShown = false;
                ReleaseSnackbar();
                _dismissedAction?.Invoke();
                return;
            }
            _dismissedAction?.Invoke();
        }
        private void ShowSnackbar() {
            RunOnMainThread(CreateAndShowSnackbar);
        }
        /// <summary>
        /// The disposing path disposes the bar without dismissing it first, unregisters from the
        /// messenger and drops the callbacks.
        /// </summary>
        private void Dispose(bool disposing) {
            if (disposing) {
                if (_snackbar != null) {
                    _snackbar.Dismissed -= OnSnackbarStateChanged;
                    _snackbar.Dispose();
                    _snackbar = null;
                }
                CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Unregister<ActivityReferenceMessage>(Messenger.Value, this);
                _closeAction = null;
                _action = null;
            }
        }
        private void ReleaseSnackbar() {
            if (_snackbar != null) {
                _snackbar.Dismissed -= OnSnackbarStateChanged;
                _snackbar.Dispose();
                _snackbar = null;
            }
        }
        /// <summary>
        /// Runs inline on the main looper thread; otherwise the action is posted to the main
        /// looper's queue and runs later.
        /// </summary>
        private void RunOnMainThread(System.Action action) {
            if (Android.OS.Looper.MainLooper.IsCurrentThread) {
                action?.Invoke();
                return;
            }
            using (Android.OS.Handler handler = new Android.OS.Handler(Android.OS.Looper.MainLooper)) {
                handler.Post(action);
            }
        }
        /// <summary>
        /// Resolved from the app container on first access and shared by all instances.
        /// </summary>
        private static readonly System.Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger> Messenger = new System.Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger>(() => Autofac.ResolutionExtensions.Resolve<CommunityToolkit.Mvvm.Messaging.IMessenger>(ContainerBootstrap.Container));
        /// <summary>
        /// The handler is unhooked before dismissing, so the dismissed callback runs once here
        /// rather than through OnSnackbarStateChanged. The bar stays in _snackbar until the next
        /// build releases it. Clearing _shouldRestore and the action stops a later activity change
        /// from bringing it back.
        /// </summary>
        private void DismissSnackbar() {
            if (_snackbar != null) {
                _snackbar.Dismissed -= OnSnackbarStateChanged;
                _snackbar.Dismiss();
                _dismissedAction?.Invoke();
            }
            _isShown = false;
            _shouldRestore = false;
            _closeAction = null;
            _action = null;
            _actionText = null;
        }
        /// <summary>
        /// The old bar is unhooked before its dismissal so its event cannot release the new bar or
        /// fire the dismissed callback; ReleaseSnackbar then disposes it.
        /// </summary>
        private void CreateAndShowSnackbar() {
            if (_snackbar != null) {
                _snackbar.Dismissed -= OnSnackbarStateChanged;
                _snackbar.Dismiss();
            }
            ReleaseSnackbar();
            if (HasAction) {
                _snackbar = CustomSnackbar.CreateWithAction(_message, _actionText, _duration, _closeText, _action, _closeAction);
            } else {
                _snackbar = CustomSnackbar.CreateWithText(_message, _duration, _closeText, _closeAction);
            }
            // A null bar means no live activity or content frame; nothing is shown and _isShown
            // keeps its value.
            if (_snackbar == null) {
                return;
            }
            // Subscribing before Show matters, because Show raises the event that sets _isShown.
            _snackbar.Dismissed += OnSnackbarStateChanged;
            _snackbar.Show();
        }
    }
}
