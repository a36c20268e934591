namespace App.Claims
{
    using System;
    using Android.App;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.Content;
    using AndroidX.Core.View;
    using Autofac;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Google.Android.Material.Snackbar;
    using Microsoft.Maui.ApplicationModel;

    /// <summary>
    /// Define the <see cref="SnackbarService" />.
    /// </summary>
    public class SnackbarService : IDisposable
    {
        /// <summary>
        /// Defines the SharedSnackbarView.
        /// </summary>
        private SnackbarView? snack_bar_view_;

        /// <summary>
        /// Defines the mOnActionClickedAction.
        /// </summary>
        private Action? on_action_clicked_action_;

        /// <summary>
        /// Defines the action invoked when the title link is clicked.
        /// </summary>
        private Action? on_title_clicked_action_;

        /// <summary>
        /// Defines the mOnDismissAction.
        /// </summary>
        private Action? on_dismiss_action_;

        /// <summary>
        /// Defines the mSnackBarText.
        /// </summary>
        private string snackBarText;

        /// <summary>
        /// Defines the title link text.
        /// </summary>
        private string? snackBarTitle;

        /// <summary>
        /// Defines the mDuration.
        /// </summary>
        private int mDuration;

        /// <summary>
        /// Defines the mSnackbarActionText.
        /// </summary>
        private string? snackbar_action_text_ = null;

        /// <summary>
        /// Defines the isIndefinite.
        /// </summary>
        private bool isIndefinite;

        /// <summary>
        /// Defines the isShowing.
        /// </summary>
        private bool isShowing = false;

        /// <summary>
        /// Defines whether the snackbar has to be shown again in the next activity.
        /// </summary>
        private bool isPendingReshow;

        /// <summary>
        /// Defines the activity the snackbar was requested in.
        /// </summary>
        private WeakReference<Activity> snackbar_activity_ = new WeakReference<Activity>(null);

        /// <summary>
        /// Defines the messenger.
        /// </summary>
        private static readonly Lazy<ISharedMessenger> messenger = new (() => ContainerSetup.Container.Resolve<ISharedMessenger>());

        /// <summary>
        /// Initializes a new instance of the <see cref="SnackbarService"/> class.
        /// </summary>
        public SnackbarService()
        {
            // Subscribes to activity changes for the life of the instance. The subscription is
            // only undone by Dispose().
            messenger.Value.Register<ActivityReference>(this, this.OnActivityReferenceReceived);
        }

        /// <summary>
        /// Dispose of retained resources to avoid memory leaks with strong references.
        /// </summary>
        ~SnackbarService()
        {
            // The finalizer passes false, so no managed or Java objects are touched from the
            // finalizer thread.
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the Message.
        /// </summary>
        public string Message => this.snackBarText;

        /// <summary>
        /// Gets a value indicating whether the title link is available.
        /// </summary>
        private bool SnackbarActionAvailable => !string.IsNullOrEmpty(this.snackBarTitle) && this.on_title_clicked_action_ != null;

        /// <summary>
        /// Prepares the snackbar.
        /// </summary>
        /// <param name="snackBarText">Defines the snackBarText.</param>
        /// <param name="snackActionText">Defines the snackActionText.</param>
        /// <param name="duration">Defines the duration.</param>
        /// <param name="onAction">Defines the onAction.</param>
        /// <param name="onDismissAction">Defines the onDismissAction.</param>
        /// <param name="isIndefinite">Defines the isIndefinite.</param>
        public void Show3(string snackBarText, string? snackActionText, int duration, Action onAction, Action onDismissAction, bool isIndefinite)
        {
            this.snackBarText = snackBarText;
            this.snackBarTitle = null;
            this.on_title_clicked_action_ = null;
            this.mDuration = duration;
            this.on_action_clicked_action_ = onAction;
            this.snackbar_action_text_ = snackActionText;
            this.isIndefinite = isIndefinite;
            this.on_dismiss_action_ = onDismissAction;

            if (this.snack_bar_view_ != null)
            {
                // Unsubscribes before dismissing so the old view's dismiss does not run the
                // dismiss action that was just replaced for the new notice.
                this.snack_bar_view_.StateChanged -= this.OnSnackbarStateChangedListener;
                this.snack_bar_view_.Dismiss();
                this.snack_bar_view_.Dispose();
                this.snack_bar_view_ = null;
            }

            // Captures the activity at request time for the outbound/inbound comparisons. It is
            // held weakly so a finished activity is not kept alive by this service.
            this.snackbar_activity_ = new WeakReference<Activity>(Platform.CurrentActivity);
        }

        /// <summary>
        /// Prepares the snackbar with a title link.
        /// </summary>
        /// <param name="snackBarText">Defines the snackBarText.</param>
        /// <param name="snackBarTitle">Defines the snackBarTitle.</param>
        /// <param name="snackActionText">Defines the snackActionText.</param>
        /// <param name="duration">Defines the duration.</param>
        /// <param name="onTitleClicked">Defines the onTitleClicked.</param>
        /// <param name="onAction">Defines the onAction.</param>
        /// <param name="isIndefinite">Defines the isIndefinite.</param>
        public void ShowWithTitle(string snackBarText, string snackBarTitle, string? snackActionText, int duration, Action onTitleClicked, Action onAction, bool isIndefinite)
        {
            this.snackBarText = snackBarText;
            this.mDuration = duration;
            this.on_action_clicked_action_ = onAction;
            this.snackBarTitle = snackBarTitle;
            this.snackbar_action_text_ = snackActionText;
            this.on_title_clicked_action_ = onTitleClicked;
            this.isIndefinite = isIndefinite;

            if (this.snack_bar_view_ != null)
            {
                // Unsubscribes before dismissing so the old view's state change does not reach
                // this service for the notice being prepared.
                this.snack_bar_view_.StateChanged -= this.OnSnackbarStateChangedListener;
                this.snack_bar_view_.Dismiss();
                this.snack_bar_view_.Dispose();
                this.snack_bar_view_ = null;
            }

            this.snackbar_activity_ = new WeakReference<Activity>(Platform.CurrentActivity);
        }

        /// <summary>
        /// Shows the snackbar unless an indefinite one is already showing.
        /// </summary>
        public void ReshowIfNeeded()
        {
            // Keeps a second indefinite bar from being stacked over one that is already up. Timed
            // notices are always rebuilt.
            if (this.isIndefinite && this.isShowing)
            {
                return;
            }

            this.ShowInternal();
        }

        /// <summary>
        /// Dismisses the snackbar on the main thread.
        /// </summary>
        public void RequestDismiss()
        {
            // Dismissing touches Android views, so it is routed to the main thread.
            this.MainThreadPost(this.Dismiss);
        }

        /// <summary>
        /// Define the IDisposable.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handles the activity changes.
        /// </summary>
        /// <param name="recipient">Defines the recipient.</param>
        /// <param name="message">Defines the message.</param>
        private void OnActivityReferenceReceived(object recipient, ActivityReference message)
        {
            if (message.TargetActivity == null)
            {
                return;
            }

            if (message.Callbacks == MessageDirection.Outbound)
            {
                // Remember an indefinite snackbar that is showing in the activity being left.
                if (this.snackbar_activity_.TryGetTarget(out var activity))
                {
                    // Marks the notice for a reshow only when the activity being left is the one
                    // it was requested in, it is showing, it was asked to be indefinite and its
                    // duration equals LengthIndefinite. Any other outbound message for that
                    // activity clears the mark, so a timed notice is never carried over.
                    this.isPendingReshow = activity == message.TargetActivity && this.isShowing && this.isIndefinite && this.mDuration == BaseTransientBottomBar.LengthIndefinite;
                }

                return;
            }

            // An inbound message for the activity the notice already belongs to needs no reshow,
            // because its view is still attached there.
            if (this.snackbar_activity_.TryGetTarget(out var snackbarActivity) && snackbarActivity == message.TargetActivity)
            {
                return;
            }

            // The sign-in screen never gets a reshow. The pending mark is left as it is, so the
            // notice can still come back on a later non-sign-in screen.
            if (typeof(LoginActivity) != message.TargetActivity.GetType() && this.isPendingReshow)
            {
                // The overload is picked by SnackbarActionAvailable so the title link survives the
                // reshow. Show3 clears the title and its handler. Both calls drop the old view and
                // rebind the notice to the current activity.
                if (this.SnackbarActionAvailable)
                {
                    this.ShowWithTitle(this.snackBarText, this.snackBarTitle, this.snackbar_action_text_, this.mDuration, this.on_title_clicked_action_, this.on_action_clicked_action_, this.isIndefinite);
                }
                else
                {
                    this.Show3(this.snackBarText, this.snackbar_action_text_, this.mDuration, this.on_action_clicked_action_, this.on_dismiss_action_, this.isIndefinite);
                }

                // The Show3/ShowWithTitle calls above only prepare state. The view is built and
                // shown here, on the main thread.
                this.ShowInternal();
            }
        }

        /// <summary>
        /// Define the dispose method.
        /// </summary>
        /// <param name="disposing">Defines the disposing.</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.snack_bar_view_ != null)
                {
                    this.snack_bar_view_.StateChanged -= this.OnSnackbarStateChangedListener;
                    this.snack_bar_view_.Dispose();
                    this.snack_bar_view_ = null;
                }

                // Unregistering stops activity messages from reaching a disposed instance.
                messenger.Value.Unregister<ActivityReference>(this);
                this.on_action_clicked_action_ = null;
                this.on_title_clicked_action_ = null;
            }
        }

        /// <summary>
        /// Releases the snackbar view.
        /// </summary>
        private void ReleaseResources()
        {
            if (this.snack_bar_view_ != null)
            {
                this.snack_bar_view_.StateChanged -= this.OnSnackbarStateChangedListener;
                this.snack_bar_view_.Dispose();
                this.snack_bar_view_ = null;
            }
        }

        /// <summary>
        /// Shows the Snackbar in the activity it was called.
        /// </summary>
        private void ShowSnackbarInActivity()
        {
            // A bar that is still up is dropped before the new one is built.
            if (this.snack_bar_view_ != null)
            {
                this.snack_bar_view_.StateChanged -= this.OnSnackbarStateChangedListener;
                this.snack_bar_view_.Dismiss();
                this.ReleaseResources();
            }

            // Show the snackbar without a title link.
            if (this.SnackbarActionAvailable == false)
            {
                // Returns null when the current activity is destroyed or has no content root. Then
                // nothing is shown and isShowing stays unchanged.
                this.snack_bar_view_ = SnackbarView.Make(this.snackBarText, this.mDuration, this.snackbar_action_text_, this.on_action_clicked_action_);
            }
            else
            {
                this.snack_bar_view_ = SnackbarView.MakeWithTitle(this.snackBarText, this.snackBarTitle, this.mDuration, this.snackbar_action_text_, this.on_title_clicked_action_, this.on_action_clicked_action_);
            }

            // The subscription is made before Show so the Shown state raised inside Show reaches
            // this service.
            if (this.snack_bar_view_ != null)
            {
                this.snack_bar_view_.StateChanged += this.OnSnackbarStateChangedListener;
                this.snack_bar_view_.Show();
            }
        }

        /// <summary>
        /// Define the method to be called when the snack bar state is being changed. E.g. Dismissed.
        /// </summary>
        /// <param name="sender">Define the variable that handles the sender object.</param>
        /// <param name="e">Define the variable that handles the SnapEventArgs.</param>
        private void OnSnackbarStateChangedListener(object? sender, SnapEventArgs e)
        {
            // Shown sets isShowing, which ReshowIfNeeded and the outbound check rely on.
            if (e.Target == AnimationPhase.Shown)
            {
                this.isShowing = true;
            }
            else if (e.Target == AnimationPhase.ActionClicked)
            {
                // An action click also releases the view. A plain dismiss keeps it until the next
                // notice replaces it.
                this.isShowing = false;
                this.ReleaseResources();
                this.on_dismiss_action_?.Invoke();
            }
            else
            {
                this.on_dismiss_action_?.Invoke();
            }
        }

        /// <summary>
        /// Shows the snackbar on the main thread.
        /// </summary>
        private void ShowInternal()
        {
            this.MainThreadPost(this.ShowSnackbarInActivity);
        }

        /// <summary>
        /// Dismiss the snackbar.
        /// </summary>
        private void Dismiss()
        {
            // The view is only dismissed here, not disposed. It is released later on an action
            // click or when the next notice is prepared.
            if (this.snack_bar_view_ != null)
            {
                this.snack_bar_view_.StateChanged -= this.OnSnackbarStateChangedListener;
                this.snack_bar_view_.Dismiss();
                this.on_dismiss_action_?.Invoke();
            }

            // Reset variables back to default.
            this.isShowing = false;
            // Clearing the pending mark stops a dismissed notice from coming back on the next
            // screen.
            this.isPendingReshow = false;
            this.on_action_clicked_action_ = null;
            this.on_title_clicked_action_ = null;
            this.snackBarTitle = null;
        }

        /// <summary>
        /// Define the MainThreadHandler Method.
        /// </summary>
        /// <param name="action">Defines the action.</param>
        private void MainThreadPost(Action action)
        {
            // On the main thread the action runs inline, so ordering with the caller is kept. From
            // any other thread it is queued and runs later.
            if (Android.OS.Looper.MainLooper.IsCurrentThread)
            {
                action?.Invoke();
            }
            else
            {
                using (var handler = new Android.OS.Handler(Android.OS.Looper.MainLooper))
                {
                    handler.Post(action);
                }
            }
        }

        /// <summary>
        /// Define the InnerSnackbar public variable.
        /// </summary>
        private sealed class SnackbarView : BaseTransientBottomBar, IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// Defines the mCallback.
            /// </summary>
            private DismissCallback mCallback;

            /// <summary>
            /// Defines the mMessageTextView.
            /// </summary>
            private TextView mMessageTextView;

            /// <summary>
            /// Defines the mActionTextView.
            /// </summary>
            private TextView mActionTextView;

            /// <summary>
            /// Defines the mOnActionClickedAction.
            /// </summary>
            private Action mOnActionClickedAction;

            /// <summary>
            /// Defines the mClickListener.
            /// </summary>
            private Action mClickListener;

            /// <summary>
            /// Defines the isActionClicked.
            /// </summary>
            private bool isActionClicked;

            /// <summary>
            /// Defines the isDisposed.
            /// </summary>
            private bool isDisposed;

            /// <summary>
            /// Defines the StateChanged.
            /// </summary>
            public event EventHandler<SnapEventArgs> StateChanged;

            /// <summary>
            /// Initializes a new instance of the <see cref="SnackbarView"/> class.
            /// </summary>
            /// <param name="parent">Defines the parent.</param>
            /// <param name="content">Defines the content.</param>
            /// <param name="contentViewCallback">Defines the contentViewCallback.</param>
            private SnackbarView(
                ViewGroup parent,
                View content,
                IContentViewCallback contentViewCallback)
                : base(parent, content, contentViewCallback)
            {
                // Full-width, content-height layout so the bar spans the screen bottom.
                content.LayoutParameters = new FrameLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent);

                View.RequestLayout();
                this.mCallback = new DismissCallback();
                this.AddCallback(this.mCallback);
                // Listens for insets on the content root so the bar's bottom margin follows the
                // system bars.
                ViewCompat.SetOnApplyWindowInsetsListener((View)parent, this);
                this.mCallback.Dismissed += this.OnDismissedEventListener;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SnackbarView"/> class.
            /// </summary>
            /// <param name="javaReference">Define the javaReference.</param>
            /// <param name="transfer">Define the transfer.</param>
            public SnackbarView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Sets the MMessageText.
            /// </summary>
            private TextView MMessageText
            {
                set
                {
                    if (this.mMessageTextView != null)
                    {
                        this.mMessageTextView.Click -= this.OnMessageTextViewClicked;
                    }

                    this.mMessageTextView = value;
                    this.mMessageTextView.Click += this.OnMessageTextViewClicked;
                }
            }

            /// <summary>
            /// Sets the MActionTextView.
            /// </summary>
            private TextView MActionText
            {
                get
                {
                    return this.mActionTextView;
                }

                set
                {
                    if (this.mActionTextView != null)
                    {
                        TextSpanExtensions.ClearClickableSpans(this.mActionTextView);
                        this.mActionTextView?.Dispose();
                        this.mActionTextView = null;
                    }

                    this.mActionTextView = value;
                }
            }

            /// <summary>
            /// Create an instance of SnackbarView.
            /// </summary>
            /// <param name="messageText">Defines the messageText.</param>
            /// <param name="duration">Defines the duration.</param>
            /// <param name="actionText">Defines the actionText.</param>
            /// <param name="listener">Defines the listener.</param>
            /// <returns>.</returns>
            public static SnackbarView Make(
                string messageText,
                int duration,
                string actionText,
                Action listener)
            {
                var currentActivity = Platform.CurrentActivity;

                if (IsActivityDestroyed(currentActivity))
                {
                    return null;
                }

                View contentRoot = currentActivity?.Window?.FindViewById(Android.Resource.Id.Content);

                if (contentRoot == null)
                {
                    return null;
                }

                ViewGroup contentGroup = (ViewGroup)contentRoot;
                View view = LayoutInflater.From(contentRoot.Context).Inflate(Resource.Layout.shared_flyout_feedback_snackbar_view, contentGroup, attachToRoot: false);

                var messageView = view.FindViewById<TextView>(Resource.Id.message);
                messageView.Text = messageText;

                // Set Accessibility label to Snack action button.
                if (duration == BaseTransientBottomBar.LengthIndefinite && string.IsNullOrEmpty(actionText))
                {
                    // An indefinite notice with no action text gets the OK label, so it always has
                    // a visible button to close it.
                    actionText = currentActivity.GetString(Resource.String.accessibility_ok_button_label);
                }

                if (string.IsNullOrWhiteSpace(actionText) == false)
                {
                    // If the action text contains one resource string, that string is replaced
                    // with another. Otherwise the text is kept as given.
                    actionText = actionText.Contains(ResourceStrings.GetString(3887)) ? actionText.Replace(ResourceStrings.GetString(3887), ResourceStrings.GetString(3890)) : actionText;
                }

                var snackbarAction = view.FindViewById<TextView>(Resource.Id.snackbar_action);
                snackbarAction.Text = actionText;
                // With no action text the button is hidden entirely and takes no space.
                snackbarAction.Visibility = !string.IsNullOrWhiteSpace(actionText) ? ViewStates.Visible : ViewStates.Gone;

                var callback = new ContentViewCallback(view);
                var snackbarView = new SnackbarView(contentGroup, view, callback);

                snackbarView.SetDuration(duration);
                // The click handler goes on the action button view. A tap runs the listener and
                // then dismisses the bar.
                snackbarView.MMessageText = snackbarAction;
                var transparent = new Color(ContextCompat.GetColor(contentRoot.Context, Android.Resource.Color.Transparent));
                snackbarView.View.Background = new ColorDrawable(transparent);
                snackbarView.mClickListener = listener;
                return snackbarView;
            }

            /// <summary>
            /// Create an instance of SnackbarView with a title link.
            /// </summary>
            /// <param name="messageText">Defines the messageText.</param>
            /// <param name="titleText">Defines the titleText.</param>
            /// <param name="duration">Defines the duration.</param>
            /// <param name="actionText">Defines the actionText.</param>
            /// <param name="titleListener">Defines the titleListener.</param>
            /// <param name="listener">Defines the listener.</param>
            /// <returns>.</returns>
            public static SnackbarView MakeWithTitle(
                string messageText,
                string titleText,
                int duration,
                string actionText,
                Action titleListener,
                Action listener)
            {
                View contentRoot;
                var currentActivity = Platform.CurrentActivity;

                if (IsActivityDestroyed(currentActivity))
                {
                    return null;
                }

                contentRoot = currentActivity?.Window.FindViewById(Android.Resource.Id.Content);

                if (contentRoot == null)
                {
                    return null;
                }

                ViewGroup contentGroup = (ViewGroup)contentRoot;
                View view = LayoutInflater.From(contentRoot.Context).Inflate(Resource.Layout.shared_flyout_feedback_snackbar_view, contentGroup, attachToRoot: false);

                var messageView = view.FindViewById<TextView>(Resource.Id.message);
                messageView.Text = messageText;

                // Set Accessibility label to Snack action button.
                if (duration == BaseTransientBottomBar.LengthIndefinite && string.IsNullOrEmpty(actionText))
                {
                    actionText = currentActivity.GetString(Resource.String.accessibility_ok_button_label);
                }

                if (string.IsNullOrWhiteSpace(actionText) == false)
                {
                    // The same substitution as in Make, using a different pair of resource
                    // strings.
                    actionText = actionText.Contains(ResourceStrings.GetString(3997)) ? actionText.Replace(ResourceStrings.GetString(3997), ResourceStrings.GetString(4006)) : actionText;
                }

                var snackbarAction = view.FindViewById<TextView>(Resource.Id.snackbar_action);

                // Unlike Make, a layout without the action view is tolerated here.
                if (snackbarAction != null)
                {
                    snackbarAction.Text = actionText;
                    snackbarAction.Visibility = !string.IsNullOrWhiteSpace(actionText) ? ViewStates.Visible : ViewStates.Gone;
                }

                var callback = new ContentViewCallback(view);
                var snackbarView = new SnackbarView(contentGroup, view, callback);

                snackbarView.SetDuration(duration);
                snackbarView.MMessageText = snackbarAction;
                // The message view receives the clickable title span. Disposing the bar clears its
                // spans.
                snackbarView.MActionText = messageView;

                // Applies the title as a clickable span coloured with snackbarActionTextColor. A
                // tap runs the title handler and then dismisses the bar.
                snackbarView.SetClickListener(titleText, titleListener);
                var transparent = new Color(ContextCompat.GetColor(contentRoot.Context, Android.Resource.Color.Transparent));
                snackbarView.View.Background = new ColorDrawable(transparent);
                snackbarView.mClickListener = listener;
                return snackbarView;
            }

            /// <summary>
            /// Define the Show the snack bar.
            /// </summary>
            public override void Show()
            {
                base.Show();
                // Shown is reported right after base.Show, before the enter animation has
                // finished.
                this.StateChanged?.Invoke(this, new SnapEventArgs(AnimationPhase.Shown));
            }

            /// <summary>
            /// Define the Dismiss the snack bar.
            /// </summary>
            public override void Dismiss()
            {
                // After disposal the native dismiss is skipped, but the state change is still
                // reported.
                if (this.isDisposed == false)
                {
                    base.Dismiss();
                }

                // isActionClicked decides whether listeners see an action click or a plain
                // dismiss.
                this.StateChanged?.Invoke(this, new SnapEventArgs(this.isActionClicked ? AnimationPhase.ActionClicked : AnimationPhase.Dismissed));
            }

            /// <summary>
            /// Define the FlagButton OnDispose.
            /// </summary>
            /// <param name="disposing">Define the variable isDisposing.</param>
            protected override void Dispose(bool disposing)
            {
                // Releases both text views, and their spans, before base disposal.
                if (this.mMessageTextView != null)
                {
                    this.mMessageTextView.Dispose();
                    this.mMessageTextView = null;
                }

                if (this.mActionTextView != null)
                {
                    TextSpanExtensions.ClearClickableSpans(this.mActionTextView);
                    this.mActionTextView.Dispose();
                    this.mActionTextView = null;
                }

                if (this.mCallback != null)
                {
                    // Detaching the callback first keeps a late native dismissal from calling into
                    // a disposed bar.
                    this.mCallback.Dismissed -= this.OnDismissedEventListener;
                    this.mCallback.Dispose();
                    this.mCallback = null;
                }

                // Set before base disposal so AnimateSnackbar and Dismiss can tell the bar is
                // gone.
                this.isDisposed = true;

                base.Dispose(disposing);
            }

            /// <summary>
            /// Define the OnMessageTextViewClicked method.
            /// </summary>
            /// <param name="sender">Define the sender object.</param>
            /// <param name="e">Define the EventArgs.</param>
            private void OnMessageTextViewClicked(object? sender, EventArgs e)
            {
                // The flag is set before the listener runs so the state raised by Dismiss is
                // ActionClicked.
                this.isActionClicked = true;
                this.mClickListener?.Invoke();
                this.Dismiss();
            }

            /// <summary>
            /// Define the SetClickListener method.
            /// </summary>
            /// <param name="text">Define the string text.</param>
            /// <param name="action">Define the action.</param>
            private void SetClickListener(string text, Action action)
            {
                this.mOnActionClickedAction = action;
                Color snackbarActionTextColor = new(ContextCompat.GetColor(Context, Resource.Color.snackbarActionTextColor));
                TextSpanExtensions.ApplyClickableSpan(this.MActionText, text, snackbarActionTextColor, this.OnActionTextViewClicked, string.Empty);
            }

            /// <summary>
            /// Define the OnActionTextViewClicked method.
            /// </summary>
            private void OnActionTextViewClicked()
            {
                // Same ordering as the message-view click: flag first, then handler, then Dismiss.
                this.isActionClicked = true;
                this.mOnActionClickedAction?.Invoke();
                this.Dismiss();
            }

            /// <summary>
            /// Define the OnDismissEventListener method.
            /// </summary>
            /// <param name="sender">Define the sender object.</param>
            /// <param name="e">Define the Event.</param>
            private void OnDismissedEventListener(object? sender, int e)
            {
                this.StateChanged?.Invoke(this, new SnapEventArgs(this.isActionClicked ? AnimationPhase.ActionClicked : AnimationPhase.Dismissed));
            }

            /// <summary>
            /// Define the IsActivityDestroyed.
            /// </summary>
            /// <param name="activity">Define the activity.</param>
            /// <returns>.</returns>
            private static bool IsActivityDestroyed(Activity activity)
            {
                try
                {
                    // A managed wrapper that was already disposed also counts as destroyed.
                    if (activity == null || activity.IsDestroyed)
                    {
                        return true;
                    }
                }
                catch (ObjectDisposedException)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Define the OnApplyWindowInsets.
            /// </summary>
            /// <param name="v">Define the view.</param>
            /// <param name="insets">Define the insets.</param>
            /// <returns>.</returns>
            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                // Only the bottom system bar inset is used. For example, a 48 px navigation bar
                // gives a 48 px bottom margin.
                int insetBottom = WindowInsetsExtensions.GetSystemBarsBottomInset(insets);
                this.AnimateSnackbar(insetBottom);
                // The insets are returned unchanged, so other listeners still receive them.
                return insets;
            }

            /// <summary>
            /// Define the AnimateSnackbar.
            /// </summary>
            /// <param name="insetBottom">Define the insetBottom.</param>
            private void AnimateSnackbar(int insetBottom)
            {
                // Insets can arrive after disposal, and the view must not be touched then.
                if (this.isDisposed)
                {
                    return;
                }

                if (this.View.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams)
                {
                    layoutParams.BottomMargin = insetBottom;
                    // The params are reassigned so the margin change triggers a new layout.
                    this.View.LayoutParameters = layoutParams;
                }
            }

            /// <summary>
            /// Defines the <see cref="ContentViewCallback" />.
            /// </summary>
            private class ContentViewCallback : Java.Lang.Object, IContentViewCallback
            {
                /// <summary>
                /// Defines the contentView.
                /// </summary>
                private View contentView;

                /// <summary>
                /// Initializes a new instance of the <see cref="ContentViewCallback"/> class.
                /// </summary>
                /// <param name="contentView">Defines the contentView.</param>
                public ContentViewCallback(View contentView)
                {
                    this.contentView = contentView;
                }

                /// <summary>
                /// Initializes a new instance of the <see cref="ContentViewCallback"/> class.
                /// </summary>
                /// <param name="javaReference">Defines the javaReference.</param>
                /// <param name="transfer">Defines the transfer.</param>
                public ContentViewCallback(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
                    : base(javaReference, transfer)
                {
                }

                /// <summary>
                /// Define the animation of the content coming in.
                /// </summary>
                /// <param name="delay">Defines the delay.</param>
                /// <param name="duration">Defines the duration.</param>
                public void AnimateContentIn(int delay, int duration)
                {
                    this.contentView.Alpha = 0f;
                    // The fade-in starts 10 ms after the delay given by the base class. For
                    // example, a delay of 0 starts it at 10 ms.
                    this.contentView.Animate().Alpha(1f).SetDuration(duration).SetStartDelay(delay + 10).Start();
                }

                /// <summary>
                /// Define the animation of the content going out.
                /// </summary>
                /// <param name="delay">Defines the delay.</param>
                /// <param name="duration">Defines the duration.</param>
                public void AnimateContentOut(int delay, int duration)
                {
                    // The fade-out starts from full opacity regardless of the current alpha.
                    this.contentView.Alpha = 1f;
                    this.contentView.Animate().Alpha(0f).SetDuration(duration).Start();
                }

                /// <summary>
                /// Releases the content view.
                /// </summary>
                /// <param name="disposing">Defines the disposing.</param>
                protected override void Dispose(bool disposing)
                {
                    this.contentView?.Dispose();
                    this.contentView = null;
                    base.Dispose(disposing);
                }
            }

            /// <summary>
            /// Defines the <see cref="DismissCallback" />.
            /// </summary>
            private class DismissCallback : BaseTransientBottomBar.BaseCallback
            {
                /// <summary>
                /// Initializes a new instance of the <see cref="DismissCallback"/> class.
                /// </summary>
                public DismissCallback()
                {
                }

                /// <summary>
                /// Initializes a new instance of the <see cref="DismissCallback"/> class.
                /// </summary>
                /// <param name="javaReference">Defines the javaReference.</param>
                /// <param name="transfer">Defines the transfer.</param>
                public DismissCallback(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
                                : base(javaReference, transfer)
                {
                }

                /// <summary>
                /// Define the Dismissed event.
                /// </summary>
                public event EventHandler<int> Dismissed;

                /// <summary>
                /// Define the OnDismissed method.
                /// </summary>
                /// <param name="sender">Define the sender object.</param>
                /// <param name="d">Define the dismiss event.</param>
                public override void OnDismissed(Java.Lang.Object sender, int d)
                {
                    this.Dismissed?.Invoke(sender, d);
                    // Subscribers are notified before the base handling runs.
                    base.OnDismissed(sender, d);
                }
            }
        }
    }
}
