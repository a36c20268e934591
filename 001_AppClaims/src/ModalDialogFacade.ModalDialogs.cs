using System;
using System.Threading.Tasks;
using Android.Widget;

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
    }
}
