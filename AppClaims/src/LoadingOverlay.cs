using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public class LoadingOverlay : IDisposable
    {
        /// <summary>
        /// Resolved on first use, so the container must be built before the overlay is first
        /// touched.
        /// </summary>
        private static readonly Lazy<IMessenger> Messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        /// <summary>
        /// Alpha 102 of 255 is about 40% black. This is the window background, not the system dim,
        /// which is turned off in OnCreate.
        /// </summary>
        private static readonly Color OverlayColor = new Color(0, 0, 0, 102);
        /// <summary>
        /// A single permit, so show and hide steps from any caller never overlap while the shared
        /// dialog field changes.
        /// </summary>
        private static readonly SemaphoreSlim AsynchronizationSemaphore = new SemaphoreSlim(1);
        private static LoadingOverlay instance;

        private WeakReference<Context> contextReference;
        private bool isVisible;
        private OverlayDialog dialog;

        private LoadingOverlay()
        {
            // The singleton registers once for its lifetime. Dispose is the only place it
            // unregisters.
            Messenger.Value.Register<ActivityReferenceMessage>(this, OnActivityReferenceChanged);
        }

        /// <summary>
        /// Gets a singleton instance to provide actions for activity indicator.
        /// </summary>
        public static LoadingOverlay Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoadingOverlay();
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets a value indicating whether show activity is visible or not.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
        }

        /// <summary>
        /// Shows activity indicator.
        /// </summary>
        /// <param name="context">Current activity context.</param>
        /// <returns>Return a task.</returns>
        public Task Show2(Context context)
        {
            // Kept weakly, so a later show with a null context can fall back to this activity
            // without keeping it from being collected.
            contextReference = new WeakReference<Context>(context);
            return ShowInternalAsync(context);
        }

        /// <summary>
        /// Dismisses activity indicator.
        /// </summary>
        /// <param name="context">Current activity context.</param>
        /// <returns>Return a task.</returns>
        public async Task HideAsync(Context context)
        {
            await HideInternalAsync(context);
        }

        /// <summary>
        /// Releases all resources used by this <seealso cref="LoadingOverlay" /> class.
        /// </summary>
        public void Dispose()
        {
            Messenger.Value.Unregister<ActivityReferenceMessage>(this);
        }

        /// <summary>
        /// Handles activity reference message.
        /// </summary>
        /// <param name="recipient">Current recipient instance.</param>
        /// <param name="message">Callback message.</param>
        private void OnActivityReferenceChanged(object recipient, ActivityReferenceMessage message)
        {
            // Backward hides the dialog but keeps it, so a forward message can show the same
            // instance again. Messages without an activity are ignored.
            if (message?.Activity != null)
            {
                if (message.Callback == AnimationDirection.Backward)
                {
                    dialog?.HideIfAlive();
                }
                else
                {
                    dialog?.ShowIfAlive();
                }
            }
        }

        /// <summary>
        /// Hides any existing dialog and shows a new one.
        /// </summary>
        /// <param name="context">Current activity context.</param>
        /// <returns>Return a task.</returns>
        private async Task ShowInternalAsync(Context context)
        {
            // Hiding runs first and takes the semaphore on its own; SemaphoreSlim is not
            // reentrant, so it has to be released before this method waits on it again.
            await HideInternalAsync(context);

            await AsynchronizationSemaphore.WaitAsync();

            try
            {
                // Set before the dialog exists, so IsVisible reports the request, not what is on
                // screen.
                isVisible = true;

                var taskCompletionSource = new TaskCompletionSource<bool>();

                if (dialog == null)
                {
                    // Send blocks until the UI thread has run the delegate, so the dialog field is
                    // set before the await below.
                    Application.SynchronizationContext.Send(state =>
                    {
                        // A null argument falls back to the weakly held context. If that is gone
                        // as well, no dialog is made and the show still completes.
                        if (context == null && (contextReference == null || !contextReference.TryGetTarget(out context)))
                        {
                            _ = taskCompletionSource.TrySetResult(true);
                            return;
                        }

                        dialog = new OverlayDialog(context);
                        dialog.ShowAnimated(taskCompletionSource);
                    }, null);
                }
                else
                {
                    _ = taskCompletionSource.TrySetResult(true);
                }

                // Completes only once the dialog's show event has fired, or at once when there is
                // no live context to show on or a dialog already exists.
                await taskCompletionSource.Task;
            }
            finally
            {
                AsynchronizationSemaphore.Release();
            }
        }

        /// <summary>
        /// Hides and releases the current dialog.
        /// </summary>
        /// <param name="context">Current activity context.</param>
        /// <returns>Return a task.</returns>
        private async Task HideInternalAsync(Context context)
        {
            await AsynchronizationSemaphore.WaitAsync();

            try
            {
                var taskCompletionSource = new TaskCompletionSource<bool>();
                // Cleared first, so IsVisible is false even while the hide animation is running.
                isVisible = false;

                // Only a dialog that is attached and showing is animated out. Any other dialog is
                // released straight away, since no dismiss event would come for it.
                if (dialog != null && dialog.IsAttached && dialog.IsShowing)
                {
                    RunOnUiThread(dialog, context, () =>
                    {
                        try
                        {
                            // The dialog is released and the field cleared only from the dismiss
                            // callback, which runs after the spinner animation has ended.
                            dialog?.HideAnimated(() =>
                            {
                                dialog?.Dispose();
                                dialog = null;
                                _ = taskCompletionSource.TrySetResult(true);
                            });
                        }
                        catch (Exception)
                        {
                        }
                    });

                    await taskCompletionSource.Task;
                }
                else
                {
                    dialog?.Dispose();
                    dialog = null;
                    _ = taskCompletionSource.TrySetResult(true);
                }
            }
            finally
            {
                AsynchronizationSemaphore.Release();
            }
        }

        /// <summary>
        /// Method to run any operation on UI thread.
        /// </summary>
        /// <param name="overlayDialog">Dialog whose activity is preferred.</param>
        /// <param name="context">Fallback activity context.</param>
        /// <param name="action">Action method to run.</param>
        private void RunOnUiThread(OverlayDialog overlayDialog, Context context, Action action)
        {
            // The dialog's own activity comes first, since its window belongs to that activity.
            // The context passed in is the next choice, and the main thread is the last.
            if (overlayDialog?.Window?.Context is Activity dialogActivity)
            {
                dialogActivity.RunOnUiThread(action);
                return;
            }

            if (context is Activity activity)
            {
                activity.RunOnUiThread(action);
                return;
            }

            MainThread.BeginInvokeOnMainThread(action);
        }

        /// <summary>
        /// Dialog style methods.
        /// </summary>
        private class OverlayDialog : Android.App.Dialog, Android.Animation.Animator.IAnimatorListener
        {
            private const int OverlayLayoutId = Resource.Layout.WaitDialog;
            private const int SpinnerViewId = Resource.Id.spinner;

            private readonly WeakReference<Context> contextWeakReference;
            private WaitSpinnerView spinner;
            private bool isAttached;

            public OverlayDialog(Context context) : base(context)
            {
                contextWeakReference = new WeakReference<Context>(context);
            }

            public OverlayDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Gets a value whether dialog is attached to a window or not.
            /// </summary>
            public bool IsAttached
            {
                get
                {
                    return isAttached;
                }

                private set
                {
                    isAttached = value;
                }
            }

            /// <summary>
            /// To show progress dialog.
            /// </summary>
            public void ShowIfAlive()
            {
                // Showing a dialog for a destroyed activity is not done. A collected context gives
                // the same result.
                if (contextWeakReference.TryGetTarget(out var context) && context is Activity activity && !activity.IsDestroyed)
                {
                    Show();
                }
            }

            /// <summary>
            /// To hide progress dialog.
            /// </summary>
            public void HideIfAlive()
            {
                if (contextWeakReference.TryGetTarget(out var context) && context is Activity activity && !activity.IsDestroyed)
                {
                    Hide();
                }
            }

            /// <summary>
            /// To show dialog.
            /// </summary>
            /// <param name="taskCompletionSource">Input as TaskCompletionSource.</param>
            public void ShowAnimated(TaskCompletionSource<bool> taskCompletionSource)
            {
                if (spinner != null)
                {
                    // Starts at zero alpha and half size and grows to full size over 300 ms.
                    spinner.Alpha = 0f;
                    spinner.ScaleY = 0.5f;
                    spinner.ScaleX = 0.5f;

                    spinner.Animate().Alpha(1f).ScaleX(1f).ScaleY(1f).SetDuration(300).Start();
                }

                EventHandler onShown = null;
                onShown = (sender, args) =>
                {
                    // Unsubscribes itself, so later Show calls, such as ShowIfAlive, do not run
                    // this again or touch the used completion source.
                    ShowEvent -= onShown;

                    spinner?.StartAnimation();

                    _ = taskCompletionSource.TrySetResult(true);
                };

                ShowEvent += onShown;

                Show();
            }

            /// <summary>
            /// To hide dialog.
            /// </summary>
            /// <param name="dismissCompleted">Callback action.</param>
            public void HideAnimated(Action dismissCompleted)
            {
                // Dismissal is not started here. The animator listener (OnAnimationEnd or
                // OnAnimationCancel) calls Dismiss when the fade-out stops.
                EventHandler onDismissed = null;
                onDismissed = (sender, args) =>
                {
                    // Removed before the callback, so the handler runs only once for each hide.
                    DismissEvent -= onDismissed;
                    dismissCompleted();
                };

                DismissEvent += onDismissed;

                if (spinner != null)
                {
                    var animate = spinner.Animate().Alpha(0f).ScaleX(0.5f).ScaleY(0.5f);
                    animate.SetListener(this);
                    animate.Start();
                }
            }

            /// <summary>
            /// To show dialog.
            /// </summary>
            public override void Show()
            {
                base.Show();
            }

            /// <summary>
            /// To dismiss dialog.
            /// </summary>
            public override void Dismiss()
            {
                base.Dismiss();
            }

            /// <summary>
            /// On dialog back pressed.
            /// </summary>
            public override void OnBackPressed()
            {
            }

            /// <summary>
            /// On dialog detach.
            /// </summary>
            public override void OnDetachedFromWindow()
            {
                base.OnDetachedFromWindow();
                IsAttached = false;
            }

            /// <summary>
            /// On dialog attach.
            /// </summary>
            public override void OnAttachedToWindow()
            {
                base.OnAttachedToWindow();
                IsAttached = true;
            }

            /// <summary>
            /// Oncreate method to create an instance for dialog.
            /// </summary>
            /// <param name="savedInstanceState">Bundle state to get the saved instance.</param>
            protected override void OnCreate(Bundle savedInstanceState)
            {
                // Android requires window features to be requested before the content is set, so
                // this stays ahead of SetContentView.
                _ = RequestWindowFeature((int)WindowFeatures.NoTitle);
                base.OnCreate(savedInstanceState);

                Window?.SetBackgroundDrawable(new ColorDrawable(OverlayColor));
                // Zero dim, so the darkening comes only from the background color set above.
                Window?.SetDimAmount(0f);

                var overLayView = CreateOverlayView(Context);

                SetContentView(overLayView);

                var lp = new WindowManagerLayoutParams();

                var window = Window;

                var layoutParameter = window != null ? window.Attributes : null;
                // Copies the window's current attributes and then widens them to match parent, so
                // the overlay covers the whole screen.
                lp.CopyFrom(layoutParameter);

                lp.Width = ViewGroup.LayoutParams.MatchParent;
                lp.Height = ViewGroup.LayoutParams.MatchParent;

                if (Window != null)
                {
                    Window.Attributes = lp;
                }
            }

            /// <summary>
            /// Animator cancel method.
            /// </summary>
            /// <param name="animation">Animator interface.</param>
            public void OnAnimationCancel(Android.Animation.Animator animation)
            {
                // Cancel and end both lead to Dismiss, so an interrupted fade-out still closes the
                // dialog and fires DismissEvent.
                spinner?.Animation?.SetAnimationListener(null);
                Dismiss();
            }

            /// <summary>
            /// Animator end method.
            /// </summary>
            /// <param name="animation">Animator interface.</param>
            public void OnAnimationEnd(Android.Animation.Animator animation)
            {
                spinner?.Animation?.SetAnimationListener(null);
                Dismiss();
            }

            /// <summary>
            /// Animator repeat method.
            /// </summary>
            /// <param name="animation">Animator interface.</param>
            public void OnAnimationRepeat(Android.Animation.Animator animation)
            {
            }

            /// <summary>
            /// Animator start method.
            /// </summary>
            /// <param name="animation">Animator interface.</param>
            public void OnAnimationStart(Android.Animation.Animator animation)
            {
            }

            /// <summary>
            /// Disposes window.
            /// </summary>
            /// <param name="disposing">When disposing window clear the layout.</param>
            protected override void Dispose(bool disposing)
            {
                // The spinner is released before the base dialog, and the field is cleared so
                // later calls that check it for null skip it.
                spinner?.Dispose();
                spinner = null;

                base.Dispose(disposing);
            }

            /// <summary>
            /// Inflates the overlay layout and finds the spinner in it.
            /// </summary>
            /// <param name="context">Context used for inflation.</param>
            /// <returns>The inflated overlay view.</returns>
            private View CreateOverlayView(Context context)
            {
                var inflater = LayoutInflater.From(context);
                var view = inflater?.Inflate(OverlayLayoutId, null);

                // Stays null when inflation fails or the id is not found. Callers check for null
                // before using it.
                spinner = view != null ? view.FindViewById<WaitSpinnerView>(SpinnerViewId) : null;

                return view;
            }
        }
    }
}
