/*
 * Drives one attachment-upload row in a list: file name, size and icon, an animated progress bar,
 * and the outcome of the upload (a tick that fades in and out on completion, or an error message
 * on server-down or failure). Assigning ViewModel unsubscribes from the previous item, blanks the
 * row, then subscribes to the new item's PropertyChanged and to the progress bar's
 * AnimationStateChanged before filling the row. Progress and status changes arrive through
 * Message_PropertyChanged, which posts bar updates to the main looper and re-checks status only
 * when it differs from the last one seen. The Complete, ServerDown and Failed displays wait until
 * the bar's animation reports Completed; that event triggers another check after a short delay.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Animation;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.Messages;
using CommunityToolkit.Mvvm.ComponentModel;

namespace App.Claims
{
    public class UploadProgressView : CartItemViewHolder
    {

        /// <summary>
        /// Last status acted on; a check runs only when the incoming status differs from this.
        /// currentUploadState is what CheckUploadStatusInternal reads when its posted action runs.
        /// </summary>
        private UploadStatus oldUploadState;
        private UploadStatus currentUploadState;
        private UploadItem message;
        private Handler handler;
        private AnimatedProgressView uploadProgress;
        private string serverDownText;
        private string uploadFailedText;

        public UploadProgressView(View itemView) : base(itemView)
        {
        }

        public UploadProgressView(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// The setter's order matters: UnregisterEvents runs against the old item, which also
        /// blanks the row and clears message, then the new item is stored and HandleMessage
        /// subscribes to it.
        /// </summary>
        public UploadItem ViewModel
        {
            get => message;
            set
            {
                UnregisterEvents();
                message = value;
                HandleMessage();
            }
        }

        private Handler Handler
        {
            // Created lazily on the main looper; every UI update in this class is posted here.
            // Dispose sets it to null, so a later access builds a new one.
            get => handler ??= new Handler(Looper.MainLooper);
        }

        private AnimatedProgressView UploadProgress
        {
            // Cached after the first lookup, so later calls skip the view search.
            get => uploadProgress ?? (uploadProgress = FindView<AnimatedProgressView>(Resource.Id.upload_progress));
        }

        private string ServerDownText
        {
            // Both texts are read once per holder from the application context and reused.
            get => serverDownText ??= Android.App.Application.Context.GetString(Resource.String.message_attachment_server_down);
        }

        private string UploadFailedText
        {
            get => uploadFailedText ??= Android.App.Application.Context.GetString(Resource.String.message_upload_failed);
        }

        /// <summary>
        /// Passing null to RemoveCallbacksAndMessages drops every pending posted action, so queued
        /// progress or status updates cannot run against views disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (uploadProgress != null)
                {
                    uploadProgress.AnimationStateChanged -= ProgressBar_AnimationStateChanged;

                    uploadProgress.Dispose();
                    uploadProgress = null;
                }

                if (handler != null)
                {
                    handler.RemoveCallbacksAndMessages(null);
                    handler.Dispose();
                }

                handler = null;

                if (message != null)
                {
                    message.PropertyChanged -= Message_PropertyChanged;
                    message = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns without subscribing when the item is null, leaving the blank state SetMessage
        /// produced.
        /// </summary>
        private void HandleMessage()
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel.PropertyChanged += Message_PropertyChanged;
            UploadProgress.AnimationStateChanged += ProgressBar_AnimationStateChanged;
            SetData();
        }

        /// <summary>
        /// SetMessage runs even when there was no previous item, so a newly bound row always starts
        /// from the blank state.
        /// </summary>
        private void UnregisterEvents()
        {
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= Message_PropertyChanged;
                UploadProgress.AnimationStateChanged -= ProgressBar_AnimationStateChanged;
            }

            SetMessage();
        }

        /// <summary>
        /// Resets the row to neutral: bar at zero and fully visible, message hidden, retry image
        /// shown, generic icon, empty name and size. Each view is null-checked before it is
        /// touched.
        /// </summary>
        private void SetMessage()
        {
            ImageView uploadRetryImage = FindView<ImageView>(Resource.Id.user_attachment_upload_retry);
            TextView attachmentMessage = FindView<TextView>(Resource.Id.attachment_message);
            TextView attachmentFileName = FindView<TextView>(Resource.Id.attachment_file_name);
            TextView attachmentFileSize = FindView<TextView>(Resource.Id.user_attachment_file_size);
            ImageView attachmentIcon = FindView<ImageView>(Resource.Id.attachment_icon);

            if (UploadProgress != null)
            {
                UploadProgress.ResetProgress(0, 0, 0);
                UploadProgress.Visibility = ViewStates.Visible;
                UploadProgress.Alpha = 1;
                UploadProgress.Invalidate();
            }

            if (attachmentMessage != null)
            {
                attachmentMessage.Visibility = ViewStates.Invisible;
            }

            if (uploadRetryImage != null)
            {
                uploadRetryImage.Visibility = ViewStates.Visible;
            }

            if (attachmentIcon != null)
            {
                attachmentIcon.SetImageResource(Resource.Drawable.icon_generic_file);
            }

            if (attachmentFileSize != null)
            {
                attachmentFileSize.Text = string.Empty;
                attachmentFileSize.Alpha = 1;
                attachmentFileSize.Visibility = ViewStates.Visible;
            }

            if (attachmentFileName != null)
            {
                attachmentFileName.Text = string.Empty;
            }

            RelativeLayout userAttachmentDetails = FindView<RelativeLayout>(Resource.Id.user_attachment_details);
            RelativeLayout userUploadRetryArea = FindView<RelativeLayout>(Resource.Id.user_upload_retry_area);

            if (attachmentFileName != null)
            {
                userAttachmentDetails.Visibility = ViewStates.Visible;
            }

            if (attachmentFileName != null)
            {
                userUploadRetryArea.Visibility = ViewStates.Invisible;
            }

            // oldUploadState is left as is here; SetData resets it when a new item is bound.
            currentUploadState = UploadStatus.Idle;

            if (ViewModel == null)
            {
                return;
            }

            // After this the ViewModel getter returns null; the setter then assigns the new item,
            // so nothing is lost.
            ViewModel.PropertyChanged -= Message_PropertyChanged;
            message = null;
        }

        /// <summary>
        /// At progress 100 or more the item itself is marked Complete. Example: Progress 40 with
        /// OldProgress 20 animates the bar to 40 over 1500 ms and stores 40; Progress 100 animates
        /// to 100 and stores it, and every later progress event is ignored by the OldProgress
        /// guard.
        /// </summary>
        private void Message_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UploadItem.Progress))
            {
                if (message.Progress >= 100)
                {
                    message.UploadStatus = UploadStatus.Complete;
                }

                // Posted to the front of the queue, so the bar update runs ahead of other queued
                // actions, including a status check queued earlier.
                Handler.PostAtFrontOfQueue(new System.Action(() =>
                {
                    if (message.OldProgress < 100)
                    {
                        UploadProgress.UpdateProgress(message.Progress, 1500);
                        message.OldProgress = message.Progress;
                    }
                }));
                // Repeated progress events with the same status trigger no check; only the first
                // change, such as Idle to Uploading, does.
                currentUploadState = message.UploadStatus;

                if (currentUploadState != oldUploadState)
                {
                    oldUploadState = currentUploadState;
                    CheckUploadStatus();
                }
            }
            else if (e.PropertyName == nameof(UploadItem.UploadStatus))
            {
                currentUploadState = message.UploadStatus;

                if (currentUploadState != oldUploadState)
                {
                    oldUploadState = currentUploadState;
                    CheckUploadStatus();
                }
            }
        }

        /// <summary>
        /// Sets the views without null checks, so the layout is expected to contain all of them.
        /// oldUploadState becomes Idle so that the first status change after binding is detected.
        /// </summary>
        private void SetData()
        {
            TextView attachmentFileName = FindView<TextView>(Resource.Id.attachment_file_name);
            TextView attachmentFileSize = FindView<TextView>(Resource.Id.user_attachment_file_size);
            ImageView attachmentIcon = FindView<ImageView>(Resource.Id.attachment_icon);
            ImageView uploadRetryImage = FindView<ImageView>(Resource.Id.user_attachment_upload_retry);
            UploadProgress.Visibility = ViewStates.Visible;
            UploadProgress.Alpha = 1;
            uploadRetryImage.Visibility = ViewStates.Visible;
            attachmentIcon.SetImageResource(Resource.Drawable.icon_generic_file);
            attachmentFileSize.Text = string.Empty;
            attachmentFileSize.Alpha = 1;
            attachmentFileSize.Visibility = ViewStates.Visible;
            attachmentFileName.Text = string.Empty;
            RelativeLayout userAttachmentDetails = FindView<RelativeLayout>(Resource.Id.user_attachment_details);
            RelativeLayout userUploadRetryArea = FindView<RelativeLayout>(Resource.Id.user_upload_retry_area);
            userAttachmentDetails.Visibility = ViewStates.Visible;
            userUploadRetryArea.Visibility = ViewStates.Invisible;
            oldUploadState = UploadStatus.Idle;
            currentUploadState = message.UploadStatus;

            // The extension is lowercased before comparing: "Report.PDF" gives ".pdf" and the PDF
            // icon; ".docx" or no extension gives the generic icon.
            int imageResource = Path.GetExtension(message.Path.ToLowerInvariant()) == ".pdf" ? Resource.Drawable.icon_pdf : Resource.Drawable.icon_generic_file;

            attachmentFileName.Text = message.DisplayName;
            attachmentFileSize.Text = TextFormatter.FormatByteSize(message.FileSize);
            attachmentIcon.SetImageResource(imageResource);

            // Only an upload that is already running and below 10 percent gets the bar reset to
            // zero and switched into loading mode.
            if (currentUploadState == UploadStatus.Uploading && message.Progress < 10)
            {
                Handler.Post(new System.Action(() =>
                {
                    UploadProgress.SetProgress(0);
                    UploadProgress.BeginLoading();
                }));
            }

            // Runs for every status; Idle matches no case below, so nothing changes.
            CheckUploadStatus();
        }

        private void CheckUploadStatus()
        {
            // Posting defers the check, so it uses currentUploadState as it is when the action
            // runs, not when it was queued.
            RunOnUIThread(CheckUploadStatusInternal);
        }

        private void CheckUploadStatusInternal()
        {
            ImageView uploadRetryImage = FindView<ImageView>(Resource.Id.user_attachment_upload_retry);
            TextView messageView = FindView<TextView>(Resource.Id.attachment_message);

            switch (currentUploadState)
            {
                case UploadStatus.Uploading:
                    HideViewWithFade(uploadRetryImage);
                    HideViewWithFade(messageView);
                    UploadProgress.Visibility = ViewStates.Visible;
                    ShowViewWithFade(UploadProgress);
                    break;
                case UploadStatus.Complete:
                    // If the bar is still animating, nothing happens yet;
                    // ProgressBar_AnimationStateChanged calls back here once the animation reports
                    // Completed.
                    if (UploadProgress.AnimationState != ProgressAnimationState.Completed)
                    {
                        return;
                    }

                    UploadProgress.CompleteLoading();
                    // The tick starts transparent so ShowViewWithFade does not treat it as already
                    // visible and skip the fade.
                    uploadRetryImage.Alpha = 0;
                    uploadRetryImage.SetImageResource(Resource.Drawable.ic_tick);
                    HideViewWithFade(messageView);
                    // Chained: the bar fades out, then the tick fades in, waits one second, and
                    // fades out again.
                    HideViewWithFade(UploadProgress, () =>
                    {
                        ShowViewWithFade(uploadRetryImage, async () =>
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                            HideViewWithFade(uploadRetryImage);
                        });
                    });
                    break;
                case UploadStatus.ServerDown or UploadStatus.Failed:
                    UploadProgress.CompleteLoading();
                    // The text is set before the animation guard, so it is already correct when a
                    // later check shows it.
                    messageView.Text = currentUploadState == UploadStatus.ServerDown ? ServerDownText : UploadFailedText;

                    if (UploadProgress.AnimationState != ProgressAnimationState.Completed)
                    {
                        return;
                    }

                    HideViewWithFade(UploadProgress);
                    ShowViewWithFade(messageView);
                    break;
            }
        }

        private void RunOnUIThread(System.Action action)
        {
            Handler.Post(action);
        }

        /// <summary>
        /// Ignores every state except Completed. After 200 ms it re-runs the status check, which
        /// completes the Complete, ServerDown or Failed display that CheckUploadStatusInternal
        /// deferred.
        /// </summary>
        private async void ProgressBar_AnimationStateChanged(object sender, ProgressAnimationState animationState)
        {
            if (sender is not AnimatedProgressView || animationState != ProgressAnimationState.Completed)
            {
                return;
            }

            await Task.Delay(200);
            CheckUploadStatus();
        }

        private void ShowViewWithFade(View view, System.Action action = null)
        {
            if (view is null)
            {
                return;
            }

            // A visible view with alpha within 0.1 of 1 counts as already shown and returns
            // without running action; alpha 0.95 skips, alpha 0.85 fades in from 0.
            if (view.Visibility == ViewStates.Visible && Math.Abs(view.Alpha - 1) < 0.1)
            {
                return;
            }

            view.Alpha = 0;
            view.Visibility = ViewStates.Visible;
            view.Animate()
                ?.SetDuration(300)
                ?.Alpha(1)
                ?.SetListener(new CallbackAnimatorListener(action));
        }

        private void HideViewWithFade(View view, System.Action action = null)
        {
            // A view that is not Visible, or whose alpha is below 0.1, counts as hidden and
            // returns without invoking action. In the Complete case this means an already hidden
            // bar leaves the tick unshown.
            if (view.Visibility != ViewStates.Visible || Math.Abs(view.Alpha) < 0.1)
            {
                return;
            }

            view.Animate()
                ?.SetDuration(300)
                ?.Alpha(0)
                ?.SetListener(new CallbackAnimatorListener(() =>
                {
                    // Invisible rather than Gone keeps the view's space in the layout, so the row
                    // does not shift.
                    view.Visibility = ViewStates.Invisible;
                    view.Alpha = 0;

                    action?.Invoke();
                }));
        }

        /// <summary>
        /// Adapts a System.Action to Android's animator listener. The callback runs only on end,
        /// not on cancel, and the listener releases its Java peer after either event.
        /// </summary>
        private class CallbackAnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            private readonly System.Action callback;

            public CallbackAnimatorListener(System.Action callback)
            {
                this.callback = callback;
            }

            public CallbackAnimatorListener(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            public void OnAnimationCancel(Animator animation)
            {
                ReleaseListener();
            }

            public void OnAnimationEnd(Animator animation)
            {
                callback?.Invoke();
                ReleaseListener();
            }

            public void OnAnimationRepeat(Animator animation)
            {
            }

            public void OnAnimationStart(Animator animation)
            {
            }

            private void ReleaseListener()
            {
                try
                {
                    // If the peer was already disposed, ObjectDisposedException is caught and
                    // ignored.
                    base.Dispose();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
    }
}
