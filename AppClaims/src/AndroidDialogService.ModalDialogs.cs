/*
 * Shows modal Android dialogs and toasts, turning button, cancel and dismiss callbacks into
 * awaited results through TaskCompletionSource objects. Message dialogs are built by
 * CreateMessageDialogAsync and shown by ShowDialogAsync, which marshals Show to the main thread
 * and then waits for the dialog's own completion source. The email form and image-source picker
 * build their dialogs directly, and the blocking message keeps its dialog in a shared field so
 * DismissBlockingMessage can close it later.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public partial class AndroidDialogService
    {
        public async Task<bool> ShowEmailFormAsync(string title, string heading, string message, string positiveButton, string negativeButton, Action<bool> resultCallback = null)
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            if (activity == null)
            {
                return false;
            }

            // Completed by the positive or negative button through ConfirmActionLogic, or with
            // false by the cancel listener below; TrySetResult keeps only the first outcome.
            var confirmTaskCompletion = new TaskCompletionSource<bool>();

            // Unlike the other dialogs, this builder and view are created on the calling thread;
            // only Show is marshalled to the main thread.
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);
            builder.SetCancelable(true);
            builder.SetTitle(title);
            // Only cancel (back press or outside tap) reports false here; no dismiss listener is
            // set, so button clicks report once.
            builder.SetOnCancelListener(new DialogInterfaceOnCancelListener(() =>
            {
                confirmTaskCompletion.TrySetResult(false);
                resultCallback?.Invoke(false);
            }));

            ConfirmActionLogic(positiveButton, negativeButton, resultCallback, builder, confirmTaskCompletion);

            // Inflated with no parent, so the layout is attached only through SetView below; a
            // missing heading or message view is skipped rather than throwing.
            var view = activity.LayoutInflater.Inflate(EmailFormLayoutId, null);
            var textViewTitle = view?.FindViewById<TextView>(EmailFormHeadingId);
            var textViewMessage = view?.FindViewById<TextView>(EmailFormMessageId);
            if (textViewTitle != null)
            {
                textViewTitle.Text = heading;
            }
            if (textViewMessage != null)
            {
                textViewMessage.Text = message;
            }

            builder.SetView(view);

            AndroidX.AppCompat.App.AlertDialog dialog = builder.Create();
            bool ret = false;
            // If the activity is finishing, false is returned without showing the dialog.
            if (activity != null && !activity.IsFinishing)
            {
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(dialog.Show);
                // Resolves to true only after the positive button; the negative button or a cancel
                // resolves it to false.
                return await confirmTaskCompletion.Task;
            }

            return ret;
        }

        public void ShowToast(string content, ToastDuration duration = ToastDuration.Short)
        {
            // CurrentActivity is read again inside the posted action, which can differ from the
            // one checked here.
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity == null)
            {
                return;
            }

            // Only Long maps to a long toast; any other ToastDuration value gives a short one.
            var length = duration == ToastDuration.Long ? ToastLength.Long : ToastLength.Short;
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            if (activity != null && !activity.IsFinishing)
            {
                mainThreadDispatcher.Value.BeginInvokeOnMainThread(() =>
                {
                    var toast = Toast.MakeText(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, content, length);
                    toast?.Show();
                });
            }
        }
    

        /// <summary>
        /// Holds only the most recently shown blocking dialog and is cleared once that dialog's
        /// result is set.
        /// </summary>
        private AndroidX.AppCompat.App.AlertDialog blockingDialog;

        public async Task<bool> ShowMessage(string message, string accessibilityMessage, string title, string actionTitle, Action<bool> actionName)
        {
            // Returns the dialog's result: true for the positive button, false for a dismiss
            // without a choice.
            var dialog = await CreateMessageDialogAsync(message, accessibilityMessage, title, actionTitle, actionName);
            return await ShowDialogAsync(dialog);
        }

        public void ShowBlockingMessage(string title, string message, string button, Action<bool> action)
        {
            mainThreadDispatcher.Value.BeginInvokeOnMainThread(async () =>
            {
                var dialog = await CreateMessageDialogAsync(message, title, button, null, action);
                // Not cancellable, so back press and outside taps do not close it; it closes only
                // by its button or DismissBlockingMessage.
                dialog.Dialog.SetCancelable(false);
                this.blockingDialog = dialog.Dialog;
                await ShowDialogAsync(dialog);
                this.blockingDialog = null;
            });
        }

        public void DismissBlockingMessage()
        {
            // Does nothing when no blocking dialog is held; a dismiss reaches the dismiss
            // listener, which reports false to the action if no button was pressed.
            mainThreadDispatcher.Value.BeginInvokeOnMainThread(() => this.blockingDialog?.Dismiss());
        }

        public async void ShowDialogWithClickableMessage(string title, string message, string clickableText, string positiveButtonText, Action communicate, string negativeButtonText = null, Action<bool> sentCallback = null)
        {
            var dialog = await CreateMessageDialogAsync(message, title, positiveButtonText, negativeButtonText, null);
            if (await ShowDialogAsync(dialog))
            {
                communicate?.Invoke();
            }

            // Runs with true after the dialog closes, whichever button or dismiss closed it.
            sentCallback?.Invoke(true);
        }

        public async Task<bool> ShowImageAttachSourcesAsync(string title, IList<IFileSource> sources, Action<IFileSource> selectedAction = null)
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity == null)
            {
                return false;
            }

            var selectionTaskCompletion = new TaskCompletionSource<bool>();
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                AndroidX.AppCompat.App.AlertDialog dialog = null;
                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);
                builder.SetTitle(title);
                // Back press or outside tap ends the picker with false; after an item click the
                // result is already set, so this does nothing.
                builder.SetOnDismissListener(new DialogInterfaceOnDismissListener(() => selectionTaskCompletion.TrySetResult(false)));
                var recyclerView = new RecyclerView(activity);
                recyclerView.SetLayoutManager(new LinearLayoutManager(activity));
                recyclerView.SetAdapter(RecyclerAdapterFactory.Create<IFileSource>(
                    sources,
                    BindImageAttachSource,
                    ChoiceItemLayoutId,
                    (_, _, position, _) =>
                    {
                        // Set before Dismiss so the dismiss listener cannot report false first;
                        // the chosen source is handed over after the dialog closes.
                        selectionTaskCompletion.TrySetResult(true);
                        dialog?.Dismiss();
                        selectedAction?.Invoke(sources[position]);
                    }));
                builder.SetView(recyclerView);
                // Assigned before the dialog is shown, so the click handler above always finds it
                // set.
                dialog = builder.Create();
                if (!activity.IsFinishing)
                {
                    dialog.Show();
                }
                else
                {
                    // Completing here keeps the awaited task from waiting forever when no dialog
                    // can appear.
                    selectionTaskCompletion.TrySetResult(false);
                }
            });

            return await selectionTaskCompletion.Task;
        }

        private async Task<bool> ShowDialogAsync(WaitDialog dialog)
        {
            // Show runs on the main thread because CreateMessageDialogAsync may return on another
            // thread.
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(dialog.Dialog.Show);
            return await dialog.TaskCompletionSource.Task;
        }
    }
}
