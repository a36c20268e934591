/*
 * Shows and hides a full-screen modal loading dialog through one shared instance. Show2 keeps a
 * weak reference to the context, hides any overlay that is already up, then builds an
 * OverlayDialog on the application synchronization context and waits until the dialog raises its
 * show event. ResetAsync plays a shrink-and-fade animation and waits until the dialog is dismissed
 * and disposed. A static semaphore with a count of one makes each show or hide wait for the one
 * before it. Activity messages from the messenger hide the current dialog for outbound traffic and
 * show it again otherwise.
 */
namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Widget;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    /// <summary>
    /// Loading overlay singleton.
    /// </summary>
    public class LoadingOverlay : IDisposable
    {
        /// <summary>
        /// Resolved from the container on first use and shared by every instance.
        /// </summary>
        private static readonly Lazy<ISharedMessenger> MessengerInstance = new Lazy<ISharedMessenger>(() => Autofac.ResolutionExtensions.Resolve<ISharedMessenger>(ContainerSetup.Container));
        /// <summary>
        /// Black with alpha 102 of 255, about 40 percent opaque, used as the dialog window
        /// background.
        /// </summary>
        private static readonly Color OverlayColor = new Color(0, 0, 0, 102);
        /// <summary>
        /// Count of one, so only one ShowLoadingAsync or HideAsync body runs at a time; each
        /// releases it in its finally block.
        /// </summary>
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1);
        private static LoadingOverlay instance;
        /// <summary>
        /// Weak, so the overlay does not keep an activity alive; ShowOverlay falls back to it when
        /// the passed context is null.
        /// </summary>
        private WeakReference<Context> contextReference;
        /// <summary>
        /// Set when showing or hiding starts, before the dialog actually appears or goes away.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Null while no overlay exists; assigned on the UI thread in ShowOverlay and cleared once
        /// the dialog is dismissed or found detached.
        /// </summary>
        private OverlayDialog loadingDialog;

        private LoadingOverlay()
        {
            // Registration lasts until Dispose unregisters this instance.
            MessengerInstance.Value.Register<ActivityReference>(this, this.LoadingOverlayVisibilityChanged);
        }

        /// <summary>
        /// Gets the static instance using the singleton pattern.
        /// </summary>
        public static LoadingOverlay Instance
        {
            get
            {
                // The first access builds the instance, which also registers it with the
                // messenger.
                if (instance == null)
                {
                    instance = new LoadingOverlay();
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the loading overlay is active.
        /// </summary>
        public bool IsActive
        {
            get { return this.isActive; }
        }

        /// <summary>
        /// Start loading.
        /// </summary>
        /// <param name="context">An android context.</param>
        /// <returns>A task.</returns>
        public Task Show2(Context context)
        {
            this.contextReference = new (context);
            // The returned task completes after the dialog's show event fires, or at once when no
            // context can be reached.
            return this.ShowLoadingAsync(context);
        }

        /// <summary>
        /// End loading.
        /// </summary>
        /// <param name="context">The current context.</param>
        /// <returns>A task.</returns>
        public async Task ResetAsync(Context context)
        {
            // Completes after the exit animation has dismissed the dialog, or at once when no
            // dialog is showing.
            await this.HideAsync(context);
        }

        /// <summary>
        /// Dispose the underlying loading overlay dialog.
        /// </summary>
        public void Dispose()
        {
            // Only stops messages; the dialog is neither dismissed nor disposed here.
            MessengerInstance.Value.Unregister<ActivityReference>(this);
        }

        private void LoadingOverlayVisibilityChanged(object subscriber, ActivityReference args)
        {
            // Messages without a target activity are ignored; the IfAlive calls do nothing once
            // the dialog's activity is destroyed.
            if (args.TargetActivity is not null)
            {
                if (args.Callbacks == MessageDirection.Outbound)
                {
                    this.loadingDialog?.HideIfAlive();
                }
                else
                {
                    this.loadingDialog?.ShowIfAlive();
                }
            }
        }

        private async Task ShowLoadingAsync(Context context)
        {
            // HideAsync takes the semaphore itself, and SemaphoreSlim is not reentrant, so it must
            // finish before WaitAsync below.
            await this.HideAsync(context);

            await Semaphore.WaitAsync();
            try
            {
                this.isActive = true;

                var completionSource = new TaskCompletionSource<bool>();

                void ShowOverlay()
                {
                    // With no passed context and no live weak target, nothing is shown and the
                    // source completes so the await below does not hang.
                    if (context is null &&
                        (this.contextReference is null || !this.contextReference.TryGetTarget(out context)))
                    {
                        completionSource.TrySetResult(true);
                        return;
                    }

                    this.loadingDialog = new OverlayDialog(context);
                    this.loadingDialog.ShowWindow(completionSource);
                }

                // When a dialog still exists here, the completion source is completed at once so the
                // await below returns.
                if (this.loadingDialog == null)
                {
                    // Send runs ShowOverlay synchronously on the application's synchronization
                    // context, because the dialog must be created and shown on the UI thread.
                    Application.SynchronizationContext.Send(_ => ShowOverlay(), null);
                }
                else
                {
                    completionSource.TrySetResult(true);
                }

                // The semaphore stays held until the dialog is shown, so a following hide cannot
                // run before the dialog exists.
                await completionSource.Task;
            }
            finally
            {
                Semaphore.Release();
            }
        }

        private async Task HideAsync(Context context)
        {
            await Semaphore.WaitAsync();
            try
            {
                var completionSource = new TaskCompletionSource<bool>();
                this.isActive = false;

                // A dialog that is detached or not showing is dropped without animation; the
                // return still passes through finally and releases the semaphore.
                if (this.loadingDialog == null ||
                    this.loadingDialog.IsAttached == false ||
                    this.loadingDialog.IsShowing == false)
                {
                    this.loadingDialog?.Dispose();
                    this.loadingDialog = null;
                    completionSource.TrySetResult(true);
                    return;
                }

                void CancelOverlay()
                {
                    try
                    {
                        // Disposal and clearing happen in the dismiss callback, after the exit
                        // animation calls Dismiss.
                        this.loadingDialog?.AnimateWindowOut(() =>
                        {
                            this.loadingDialog?.Dispose();
                            this.loadingDialog = null;
                            completionSource.TrySetResult(true);
                        });
                    }
                    catch (Exception)
                    {
                    }
                }

                // Runs on the dialog's activity if it has one, otherwise on the passed activity,
                // otherwise on the MAUI main thread.
                this.RunOnUiThread(this.loadingDialog, context, CancelOverlay);

                // Completed by the dismiss callback inside CancelOverlay.
                await completionSource.Task;
            }
            finally
            {
                Semaphore.Release();
            }
        }

        private void RunOnUiThread(OverlayDialog dialog, Context context, Action action)
        {
            if (dialog?.Window?.Context is Activity dialogActivity)
            {
                dialogActivity.RunOnUiThread(action);
                return;
            }

            if (context is Activity activity)
            {
                activity.RunOnUiThread(action);
                return;
            }

            // Reached when neither the dialog window nor the passed context is an Activity.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(action);
        }

        /// <summary>
        /// Loading overlay dialog.
        /// </summary>
        private class OverlayDialog : Android.App.Dialog, Android.Animation.Animator.IAnimatorListener
        {
            /// <summary>
            /// Separate weak reference that ShowIfAlive and HideIfAlive use to check whether the
            /// activity is still alive.
            /// </summary>
            private readonly WeakReference<Context> contextReference;
            /// <summary>
            /// Found in the inflated layout by CreateView.
            /// </summary>
            private WaitSpinnerView widget;

            public OverlayDialog(Context context)
                : base(context)
            {
                this.contextReference = new (context);
            }

            /// <summary>
            /// Constructor the Android runtime uses to wrap an existing Java instance.
            /// </summary>
            public OverlayDialog(IntPtr a, Android.Runtime.JniHandleOwnership b)
                : base(a, b)
            {
            }

            /// <summary>
            /// Gets the flag which if the dialog has been attached to its parent.
            /// </summary>
            public bool IsAttached { get; private set; }

            /// <summary>
            /// Empty override, so the back button does not close the overlay.
            /// </summary>
            public override void OnBackPressed()
            {
            }

            /// <summary>
            /// Shows the dialog if its activity is still alive.
            /// </summary>
            public void ShowIfAlive()
            {
                // Only a live, non-destroyed Activity context lets the dialog be shown.
                if (this.contextReference.TryGetTarget(out var context) &&
                    context is Activity activity &&
                    !activity.IsDestroyed)
                {
                    this.Show();
                }
            }

            /// <summary>
            /// Hides the dialog if its activity is still alive.
            /// </summary>
            public void HideIfAlive()
            {
                if (this.contextReference.TryGetTarget(out var context) &&
                    context is Activity activity &&
                    !activity.IsDestroyed)
                {
                    this.Hide();
                }
            }

            /// <summary>
            /// Show this overlay with animation.
            /// </summary>
            public void ShowWindow(TaskCompletionSource<bool> completionSource)
            {
                // Starts at half size and transparent, then grows to full size and opacity over
                // 300 ms.
                if (this.widget != null)
                {
                    this.widget.Alpha = 0;
                    this.widget.ScaleX = 0.5f;
                    this.widget.ScaleY = 0.5f;
                    this.widget.Animate().Alpha(1f).ScaleX(1f).ScaleY(1f).SetDuration(300L).Start();
                }

                // One-shot handler: it removes itself, starts the spinner and completes the source
                // that ShowLoadingAsync awaits.
                void OnShow(object s, EventArgs e)
                {
                    this.ShowEvent -= OnShow;
                    this.widget?.StartAnimation();
                    completionSource.TrySetResult(true);
                }

                // Subscribed before Show so the show event cannot be missed.
                this.ShowEvent += OnShow;

                this.Show();
            }

            /// <summary>
            /// Dismiss and end.
            /// </summary>
            public void AnimateWindowOut(Action dismissAction)
            {
                // One-shot handler that runs the caller's action once; in HideAsync that disposes
                // the dialog and completes its source.
                void OnDismiss(object s, EventArgs e)
                {
                    this.DismissEvent -= OnDismiss;
                    dismissAction();
                }

                this.DismissEvent += OnDismiss;

                // Dismissal comes from the animator listener: OnAnimationEnd and OnAnimationCancel
                // call Dismiss, which raises DismissEvent.
                if (this.widget != null)
                {
                    var animator = this.widget.Animate().Alpha(0).ScaleX(0.5f).ScaleY(0.5f);
                    animator.SetListener(this);
                    animator.Start();
                }
            }

            /// <summary>
            /// Show dialog.
            /// </summary>
            public override void Show()
            {
                // An IllegalArgumentException from the platform is swallowed, so a failed show or
                // dismiss does not throw to the caller.
                try
                {
                    base.Show();
                }
                catch (Java.Lang.IllegalArgumentException)
                {
                }
            }

            public override void Dismiss()
            {
                try
                {
                    base.Dismiss();
                }
                catch (Java.Lang.IllegalArgumentException)
                {
                }
            }

            public override void OnDetachedFromWindow()
            {
                base.OnDetachedFromWindow();
                // HideAsync reads this flag to decide whether an animated hide is possible.
                this.IsAttached = false;
            }

            public override void OnAttachedToWindow()
            {
                base.OnAttachedToWindow();
                this.IsAttached = true;
            }

            public void OnAnimationCancel(Android.Animation.Animator animation)
            {
                // Clears any view animation listener, then dismisses, which raises DismissEvent
                // for AnimateWindowOut.
                this.widget?.Animation?.SetAnimationListener(null);
                this.Dismiss();
            }

            public void OnAnimationEnd(Android.Animation.Animator animation)
            {
                this.widget?.Animation?.SetAnimationListener(null);
                this.Dismiss();
            }

            public void OnAnimationRepeat(Android.Animation.Animator animation)
            {
            }

            public void OnAnimationStart(Android.Animation.Animator animation)
            {
            }

            protected override void Dispose(bool disposing)
            {
                // The spinner is disposed and dropped before the base dialog is disposed.
                if (this.widget != null)
                {
                    this.widget.Dispose();
                }

                this.widget = null;
                base.Dispose(disposing);
            }

            protected override void OnCreate(Bundle savedInstanceState)
            {
                // Android requires window features to be requested before content is added, so
                // this precedes base.OnCreate and SetContentView.
                this.RequestWindowFeature((int)WindowFeatures.NoTitle);
                base.OnCreate(savedInstanceState);

                if (this.Window != null)
                {
                    this.Window.SetBackgroundDrawable(new ColorDrawable(OverlayColor));
                }

                // Zero dimming, so the only darkening comes from the OverlayColor background.
                this.Window?.SetDimAmount(0f);

                var loadingView = this.CreateView(this.Context);

                this.SetContentView(loadingView);

                // Copies the current window attributes, then makes the window fill the screen in
                // both directions.
                var mParams = new Android.Views.WindowManagerLayoutParams();
                mParams.CopyFrom(this.Window?.Attributes);
                mParams.Width = Android.Views.ViewGroup.LayoutParams.MatchParent;
                mParams.Height = Android.Views.ViewGroup.LayoutParams.MatchParent;

                if (this.Window != null)
                {
                    this.Window.Attributes = mParams;
                }
            }

            private View CreateView(Context context)
            {
                var inflater = LayoutInflater.From(context);
                // Inflated without a parent; the spinner is looked up by its loadingview id.
                var mainView = inflater?.Inflate(Resource.Layout.LoadingOverlay_layout, null);
                this.widget = mainView?.FindViewById<WaitSpinnerView>(Resource.Id.loadingview);
                return mainView;
            }
        }
    }
}
