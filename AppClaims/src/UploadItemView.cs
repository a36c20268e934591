/*
 * Binds one attachment upload item to a list row and animates the row between its uploading,
 * failed and completed states. Setting Item first unhooks and resets the row, then subscribes to
 * the new item's PropertyChanged and the progress ring's AnimationStateChanged, and fills in the
 * name, size and icon. Property changes update currentStatus, which is compared against
 * previousStatus so that only real transitions reach ProgressStatusChanged; that method posts its
 * view work to a main-looper Handler. The failed and completed visuals wait until the ring's
 * animation reports Completed, and that event re-runs ProgressStatusChanged after a short delay,
 * so the two paths meet there.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.Messages;

namespace App.Claims
{
    public class UploadItemView : ItemViewHolder
    {
        /// <summary>
        /// Last status acted on; a new status equal to it is ignored, so the same transition does
        /// not replay its fades.
        /// </summary>
        private UploadStatus previousStatus;
        private UploadStatus currentStatus;
        private AttachmentItem item;
        private Handler uploadHandler;
        private ProgressRing progressBar;
        private string serverDownMessage;
        private string errorMessage;

        public UploadItemView(View itemView)
            : base(itemView) 
        {
        }

        public UploadItemView(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership) 
        {
        }

        public AttachmentItem Item
        {
            get
            {
                return this.item;
            }

            set
            {
                // The reset must run before the assignment because InitialiseState unsubscribes
                // from the current item and sets the field to null; assigning first would lose the
                // new item.
                this.SetAttachmentInternal();
                this.item = value;
                this.LinkUploadAttachmentView();
            }
        }

        private Handler UploadHandler
        {
            get
            {
                // Created on first use and bound to the main looper, so posted actions run on the
                // UI thread whichever thread raised the change.
                return this.uploadHandler ?? (this.uploadHandler = new Handler(Looper.MainLooper));
            }
        }

        private ProgressRing ProgressBar
        {
            get
            {
                // The lookup is cached; after Dispose clears the field, the next access looks the
                // view up again.
                return this.progressBar ?? (this.progressBar = this.FindViewById<ProgressRing>(2131362216));
            }
        }

        private string ServerDownMessage
        {
            get
            {
                // Fetched once from the application context and cached for later failures.
                return this.serverDownMessage ??
                    (this.serverDownMessage = Android.App.Application.Context.GetString(2131952436));
            }
        }

        private string ErrorMessage
        {
            get
            {
                return this.errorMessage ??
                    (this.errorMessage = Android.App.Application.Context.GetString(2131951986));
            }
        }

        /// <summary>
        /// Detaches both event handlers so the item and the ring stop calling into this holder once
        /// it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.progressBar != null)
                {
                    this.progressBar.AnimationStateChanged -= this.OnProgressAnimationStateChanged;
                    this.progressBar.Dispose();
                    this.progressBar = null;
                }

                var handler = this.uploadHandler;
                if (handler != null)
                {
                    handler.Dispose();
                }

                this.uploadHandler = null;

                if (this.item != null)
                {
                    this.item.PropertyChanged -= this.OnProgressChanged;
                    this.item = null;
                }
            }

            base.Dispose(disposing);
        }

        private void LinkUploadAttachmentView()
        {
            // A null item leaves the row in the reset state from SetAttachmentInternal.
            if (this.Item == null)
            {
                return;
            }

            this.Item.PropertyChanged += this.OnProgressChanged;
            // Subscribed again on every assignment; SetAttachmentInternal's matching removal keeps
            // the ring from holding duplicate handlers.
            this.ProgressBar.AnimationStateChanged += this.OnProgressAnimationStateChanged;
            this.SetupView();
        }

        private void SetAttachmentInternal()
        {
            if (this.Item != null)
            {
                this.Item.PropertyChanged -= this.OnProgressChanged;
                this.ProgressBar.AnimationStateChanged -= this.OnProgressAnimationStateChanged;
            }

            this.InitialiseState();
        }

        /// <summary>
        /// Returns every view to the placeholder look, with the ring empty and visible and the
        /// error text hidden, before a new item is bound. Each view is null-checked because this
        /// runs even when no item was bound.
        /// </summary>
        private void InitialiseState()
        {
            var thumb = this.FindViewById<ImageView>(2131364001);
            var errorTextView = this.FindViewById<TextView>(2131363591);
            var displayNameTextView = this.FindViewById<TextView>(2131362798);
            var placeholderLoadingText = this.FindViewById<TextView>(2131363786);
            var placeholderImageView = this.FindViewById<ImageView>(2131364000);

            if (this.ProgressBar != null)
            {
                this.ProgressBar.AnimateProgress(0f, 0f, 0L);
                this.ProgressBar.Visibility = ViewStates.Visible;
                this.ProgressBar.Alpha = 1;
                this.ProgressBar.Invalidate();
            }

            if (errorTextView != null)
            {
                errorTextView.Visibility = ViewStates.Invisible;
            }

            if (thumb != null)
            {
                thumb.Visibility = ViewStates.Visible;
            }

            if (placeholderImageView != null)
            {
                placeholderImageView.SetImageResource(2131231133);
            }

            if (placeholderLoadingText != null)
            {
                placeholderLoadingText.Text = string.Empty;
                placeholderLoadingText.Alpha = 1;
                placeholderLoadingText.Visibility = ViewStates.Visible;
            }

            if (displayNameTextView != null)
            {
                displayNameTextView.Text = string.Empty;
            }

            var placeholderLayout = this.FindViewById<RelativeLayout>(2131362795);
            var errorLayout = this.FindViewById<RelativeLayout>(2131363982);

            if (displayNameTextView != null)
            {
                placeholderLayout.Visibility = ViewStates.Visible;
            }

            if (displayNameTextView != null)
            {
                errorLayout.Visibility = ViewStates.Invisible;
            }

            // Idle falls into the default branch of ProgressStatusChanged, so a reset row shows no
            // status animation.
            this.currentStatus = UploadStatus.Idle;
            if (this.Item != null)
            {
                this.Item.PropertyChanged -= this.OnProgressChanged;
                this.item = null;
            }
        }

        /// <summary>
        /// Reacts to two property names. For the first, progress at or above 100 forces Complete
        /// before the status is compared; for example, Progress 100 with previous status Uploading
        /// sets Complete, which differs from previous, so ProgressStatusChanged runs.
        /// </summary>
        private void OnProgressChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ResourceStrings.GetString(22637))
            {
                if (this.Item.Progress >= 100)
                {
                    this.Item.UploadStatus = UploadStatus.Complete;
                }

                // Posted at the front of the queue so the ring's progress animation starts before
                // any status work already queued with Post.
                this.UploadHandler.PostAtFrontOfQueue(this.ProgressFinishedSuccess);

                this.currentStatus = this.Item.UploadStatus;
                if (this.currentStatus == this.previousStatus)
                {
                    return;
                }

                this.previousStatus = this.currentStatus;
                this.ProgressStatusChanged();
                return;
            }

            if (e.PropertyName == ResourceStrings.GetString(22665))
            {
                this.currentStatus = this.Item.UploadStatus;
                if (this.currentStatus == this.previousStatus)
                {
                    return;
                }

                this.previousStatus = this.currentStatus;
                this.ProgressStatusChanged();
            }
        }

        /// <summary>
        /// Fills the row from Item without null checks, so it expects every view in the layout and
        /// a non-null Item.
        /// </summary>
        private void SetupView()
        {
            var loadingText = this.FindViewById<TextView>(2131363786);
            var displayNameTextView = this.FindViewById<TextView>(2131362798);
            var placeholderImageView = this.FindViewById<ImageView>(2131364000);
            var thumb = this.FindViewById<ImageView>(2131364001);

            this.ProgressBar.Visibility = ViewStates.Visible;
            this.ProgressBar.Alpha = 1;
            thumb.Visibility = ViewStates.Visible;

            placeholderImageView.SetImageResource(2131231133);
            loadingText.Text = string.Empty;
            loadingText.Alpha = 1;
            loadingText.Visibility = ViewStates.Visible;
            displayNameTextView.Text = string.Empty;
            var placeholderLayout = this.FindViewById<RelativeLayout>(2131362795);
            var errorLayout = this.FindViewById<RelativeLayout>(2131363982);

            placeholderLayout.Visibility = ViewStates.Visible;
            errorLayout.Visibility = ViewStates.Invisible;

            // previousStatus restarts at Idle, so the first status event after binding counts as a
            // transition even if it repeats the status already shown. For example, an item that is
            // already Uploading passes the comparison once more and calls ProgressStatusChanged
            // again.
            this.previousStatus = UploadStatus.Idle;

            this.currentStatus = this.Item.UploadStatus;
            
            // The lower-cased extension is compared against one looked-up string to choose between
            // two icon resources.
            var result = Path.GetExtension(this.Item.Path.ToLowerInvariant()) == ResourceStrings.GetString(22697)
                    ? 2131231165
                    : 2131231133;
            displayNameTextView.Text = this.Item.DisplayName;

            loadingText.Text = PhoneFormatter.FormatByteSize(this.Item.FileSize);
            placeholderImageView.SetImageResource(result);

            // An upload that is barely started zeroes the ring and sets it spinning instead of
            // showing a near-empty arc.
            if (this.currentStatus == UploadStatus.Uploading && this.Item.Progress < 10)
            {
                this.UploadHandler.Post(this.UploadWasSuccess);
            }

            // Runs once on bind so the row reflects the item's current status without waiting for
            // a change event.
            this.ProgressStatusChanged();
        }

        /// <summary>
        /// Only a Completed state from a ProgressRing counts. After 200 ms it re-evaluates the
        /// status, which lets the Failed and Complete branches continue after they returned early
        /// because the ring was still animating.
        /// </summary>
        private async void OnProgressAnimationStateChanged(object sender, ProgressAnimationState animationState)
        {
            if (!(sender is ProgressRing) || animationState != ProgressAnimationState.Completed)
            {
                return;
            }

            await Task.Delay(200);
            this.ProgressStatusChanged();
        }

        /// <summary>
        /// Fades a view in over 300 ms from alpha 0. It does nothing if the view is already visible
        /// and within 0.1 of opaque. onEnd runs only when an animation actually starts and
        /// finishes.
        /// </summary>
        private void AnimateIntro(View view, Action onEnd)
        {
            if (view == null)
            {
                return;
            }

            if (view.Visibility == ViewStates.Visible && Math.Abs(view.Alpha - 1) < 0.1)
            {
                return;
            }

            view.Alpha = 0;
            view.Visibility = ViewStates.Visible;

            var animate = view.Animate();
            if (animate == null)
            {
                return;
            }

            var setDuration = animate.SetDuration(300);
            if (setDuration == null)
            {
                return;
            }

            var setListener = setDuration.Alpha(1);
            if (setListener == null)
            {
                return;
            }

            setListener.SetListener(new AnimationEndListener(onEnd));
        }

        /// <summary>
        /// Fades a visible view to alpha 0 over 300 ms, then makes it Invisible and calls onEnd. A
        /// view already hidden or below 0.1 alpha is skipped, and onEnd is not called.
        /// </summary>
        private void AnimateOutro(View view, Action onEnd)
        {
            if (view.Visibility != ViewStates.Visible || Math.Abs(view.Alpha) < 0.1)
            {
                return;
            }

            var animate = view.Animate();
            if (animate == null)
            {
                return;
            }

            var setDuration = animate.SetDuration(300);
            if (setDuration == null)
            {
                return;
            }

            var setListener = setDuration.Alpha(0);
            if (setListener == null)
            {
                return;
            }

            setListener.SetListener(new AnimationEndListener(() =>
            {
                view.Visibility = ViewStates.Invisible;
                view.Alpha = 0;
                onEnd?.Invoke();
            }));
        }

        private void RunOnUI(Action action)
        {
            // Post queues the action at the end of the queue, unlike the front-of-queue post in
            // OnProgressChanged.
            this.UploadHandler.Post(action);
        }

        /// <summary>
        /// Animates the ring to the current progress over 1500 ms and records that value. Once
        /// OldProgress reaches 100, later calls do nothing.
        /// </summary>
        private void ProgressFinishedSuccess()
        {
            if (this.Item.OldProgress < 100)
            {
                this.ProgressBar.AnimateProgressTo(this.Item.Progress, 1500);
                this.Item.OldProgress = this.Item.Progress;
            }
        }

        private void UploadWasSuccess()
        {
            this.ProgressBar.SetProgress(0f);
            this.ProgressBar.StartSpinning();
        }

        /// <summary>
        /// The posted action reads currentStatus when it runs, not when it is queued, so several
        /// quick changes may all show the latest status.
        /// </summary>
        private void ProgressStatusChanged()
        {
            this.RunOnUI(() =>
            {
                var thumbnail = this.FindViewById<ImageView>(2131364001);
                var progressMessageTextView = this.FindViewById<TextView>(2131363591);

                switch (this.currentStatus)
                {
                    case UploadStatus.Uploading:
                        this.AnimateOutro(thumbnail, null);
                        this.AnimateOutro(progressMessageTextView, null);
                        this.ProgressBar.Visibility = ViewStates.Visible;
                        // Visibility is set before AnimateIntro, so a ring that is already opaque
                        // is left as it is instead of being faded in again.
                        this.AnimateIntro(this.ProgressBar, null);
                        break;
                    case UploadStatus.Failed:
                    case UploadStatus.ServerDown:
                        this.ProgressBar.StopSpinning();
                        // The message text is set before the ring check, so it is ready when the
                        // later Completed event re-enters and fades the message in.
                        progressMessageTextView.Text = this.currentStatus == UploadStatus.ServerDown
                            ? this.ServerDownMessage
                            : this.ErrorMessage;
                        if (this.ProgressBar.AnimationState != ProgressAnimationState.Completed)
                        {
                            return;
                        }

                        this.AnimateOutro(this.ProgressBar, null);
                        this.AnimateIntro(progressMessageTextView, null);
                        break;
                    case UploadStatus.Complete:
                        if (this.ProgressBar.AnimationState != ProgressAnimationState.Completed)
                        {
                            return;
                        }

                        this.ProgressBar.StopSpinning();
                        // Alpha is zeroed before the image swap so the new image is not seen
                        // before it fades in. The sequence is: the ring fades out, then the
                        // thumbnail fades in, is held for one second, and fades out.
                        thumbnail.Alpha = 0;
                        thumbnail.SetImageResource(2131231188);
                        this.AnimateOutro(progressMessageTextView, null);
                        this.AnimateOutro(this.ProgressBar, () =>
                            this.AnimateIntro(thumbnail, async () =>
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                                this.AnimateOutro(thumbnail, null);
                            }));
                        break;
                    // Idle and any other status change nothing.
                    default:
                        return;
                }
            });
        }

        /// <summary>
        /// Calls the callback when an animation ends and then disposes itself, because each fade
        /// creates a new listener. A cancelled animation only disposes it, so onEnd, including
        /// AnimateOutro's visibility reset, does not run.
        /// </summary>
        private sealed class AnimationEndListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
        {
            private readonly Action onEnd;

            public AnimationEndListener(Action onEnd)
            {
                this.onEnd = onEnd;
            }

            /// <summary>
            /// The JNI constructor leaves onEnd null, so an animation end only disposes the
            /// listener.
            /// </summary>
            public AnimationEndListener(IntPtr handle, JniHandleOwnership ownership)
                : base(handle, ownership) 
            {
            }

            public void OnAnimationCancel(Android.Animation.Animator animation)
            {
                this.DisposeSafely();
            }

            public void OnAnimationEnd(Android.Animation.Animator animation)
            {
                this.onEnd?.Invoke();
                this.DisposeSafely();
            }

            public void OnAnimationRepeat(Android.Animation.Animator animation)
            {
            }

            public void OnAnimationStart(Android.Animation.Animator animation)
            {
            }

            private void DisposeSafely()
            {
                try
                {
                    // An ObjectDisposedException from a second dispose is swallowed, so a cancel
                    // followed by an end does not throw.
                    this.Dispose();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
    }
}
