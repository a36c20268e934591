/*
 * Android implementation of the app's dialog and user-feedback services. CreateMessageDialogAsync
 * builds message and error dialogs on the main thread. It wires the buttons, through
 * ConfirmActionLogic, and a dismiss listener to one TaskCompletionSource, so whichever comes
 * first, a button press or a plain dismissal, sets the result and runs the callback. The choice
 * dialog follows the same pattern, with a list of buttons in place of dialog buttons. Wait
 * overlays go through a shared LoadingOverlay instance for the current MAUI activity, and Dispose
 * releases the snackbar service and any stored dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid.Utils;
using Refit;

namespace App.Claims
{
    public partial class AndroidDialogService : IUserFeedbackService, IDialogService, IDisposable
    {
        /// <summary>
        /// Layout and view ids for the choice list, the image-attach items and the email form.
        /// </summary>
        private const int ChoiceDialogLayoutId = Resource.Layout.MultiOptionDialogLayout;
        private const int ChoiceItemLayoutId = Resource.Layout.MultiOptionDialogItem;
        private const int ChoiceDialogMessageId = Resource.Id.message;
        private const int ChoiceDialogListId = Resource.Id.multi_option_listview;
        private const int ChoiceButtonId = Resource.Id.option_button;
        private const int ImageAttachIconId = Resource.Id.attach_image;
        private const int ImageAttachPromptId = Resource.Id.attach_button;
        private const int EmailFormLayoutId = Resource.Layout.ClaimSubmittedEmailFormDalog;
        private const int EmailFormHeadingId = Resource.Id.subtitle;
        private const int EmailFormMessageId = Resource.Id.email_address;
        /// <summary>
        /// These numeric values are passed straight in as resource ids for the dialog theme, the
        /// title color, size and padding, and the button colors.
        /// </summary>
        private const int MessageDialogStyleId = 2132017478;
        private const int MessageTitleColorId = 2131099870;
        private const int MessageTitleTextSizeId = 2131165411;
        private const int MessageTitlePaddingId = 2131166183;
        private const int PositiveButtonColorId = 2131099868;
        private const int NegativeButtonColorId = 2131099867;
        /// <summary>
        /// Passed to GetString to build the technical-issue dialog.
        /// </summary>
        private const int TechnicalIssueMessageId = 2131953253;
        private const int TechnicalIssueTitleId = 2131952272;
        private const int TechnicalIssueButtonId = 2131952877;

        /// <summary>
        /// Lazy, so the logger and the dispatcher are resolved on first use rather than at
        /// construction.
        /// </summary>
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        /// <summary>
        /// Replaced for each error-styled clickable snackbar; cancelling it stops that snackbar's
        /// pending dismissal.
        /// </summary>
        private CancellationTokenSource snackBarCancellation;
        /// <summary>
        /// A struct, so its Dialog is null until assigned, and ReleaseResources checks for that.
        /// </summary>
        private WaitDialog dimDialog;
        private SnackbarService snackBar;

        public AndroidDialogService(Lazy<IExceptionLogger> exceptionLogger, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            this.exceptionLogger = exceptionLogger;
            this.mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Reads the shared overlay singleton, so it reflects a wait shown by any caller.
        /// </summary>
        public bool IsWaitShowing => LoadingOverlay.Instance.IsVisible;

        public Task ShowWaitAsync()
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                return LoadingOverlay.Instance.Show2(activity);                              // Using the .NET MAUI in-built CurrentActivity method to retrieve the current activity
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                // If the overlay rejects the activity with IllegalArgumentException, the wait is
                // skipped and callers get a completed task.
                return Task.CompletedTask;
            }
        }

        public Task DismissWaitAsync()
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                return LoadingOverlay.Instance.HideAsync(activity);                             // Using the .NET MAUI in-built CurrentActivity method to retrieve the current activity
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                // Same fallback as ShowWaitAsync: a rejected activity leaves the overlay as it is.
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Show error message with message, title
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="positiveButton"></param>
        /// <param name="positiveButtonCallback"></param>
        /// <returns></returns>
        public async Task ShowError(string message, string title, string positiveButton, System.Action positiveButtonCallback)
        {
            // The bool is ignored, so the positive callback runs whether the dialog closes through
            // its button or through any other dismissal. Nulling the callback keeps it from
            // running twice.
            Action<bool> resultCallback = _ =>
            {
                positiveButtonCallback?.Invoke();
                positiveButtonCallback = null;
            };

            var dialog = await CreateMessageDialogAsync(message, title, positiveButton, null, resultCallback);
            await ShowDialogAsync(dialog);
        }

        /// <summary>
        /// Show error message with exception, title; the exception is logged unless it is an API exception
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="title"></param>
        /// <param name="positiveButton"></param>
        /// <param name="positiveButtonCallback"></param>
        /// <returns></returns>
        public async Task ShowError(Exception exception, string title, string positiveButton, System.Action positiveButtonCallback)
        {
            Action<bool> resultCallback = _ =>
            {
                positiveButtonCallback?.Invoke();
                positiveButtonCallback = null;
            };

            // Requires a non-null exception. The dialog is shown only after
            // LogHandledExceptionAsync finishes; an ApiException is shown without being logged.
            var dialog = await CreateMessageDialogAsync(exception.Message, title, positiveButton, null, resultCallback);

            if (!(exception is ApiException))
            {
                await exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }

            await ShowDialogAsync(dialog);
        }

        /// <summary>
        /// Show message without response
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public async Task ShowMessage(string message, string title)
        {
            // A null positive text makes ConfirmActionLogic fall back to the OkButton resource,
            // and no negative button is added.
            var dialog = await CreateMessageDialogAsync(message, title, null, null, null);
            await ShowDialogAsync(dialog);
        }

        /// <summary>
        /// Show message with single button positive button without ok/cancel response
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="positiveButton"></param>
        /// <param name="positiveButtonCallback"></param>
        /// <returns></returns>
        public async Task ShowMessage(string message, string title, string positiveButton, System.Action positiveButtonCallback)
        {
            // Cleared after the first call, as in ShowError.
            Action<bool> resultCallback = _ =>
            {
                positiveButtonCallback?.Invoke();
                positiveButtonCallback = null;
            };

            var dialog = await CreateMessageDialogAsync(message, title, positiveButton, null, resultCallback);
            await ShowDialogAsync(dialog);
        }

        /// <summary>
        /// Show message with a list of positive, neutral and negative choices
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="positiveButton"></param>
        /// <param name="negativeButton"></param>
        /// <param name="neutralButton"></param>
        /// <param name="neutralButtonCallback"></param>
        /// <param name="resultCallback"></param>
        /// <returns></returns>
        public async Task<bool> ShowMessage(string message, string title, string positiveButton, string negativeButton, string neutralButton, System.Action neutralButtonCallback, System.Action<bool> resultCallback)
        {
            // Without a current activity nothing is shown, no callback runs and false is returned.
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity == null)
            {
                return false;
            }

            // Completes true when any list item is tapped and false when the dialog closes without
            // a choice. The confirm or cancel answer itself goes to resultCallback.
            var confirmTaskCompletion = new TaskCompletionSource<bool>();

            // Awaits only the dialog's creation on the main thread; the user's answer is awaited
            // afterwards through confirmTaskCompletion.
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                AndroidX.AppCompat.App.AlertDialog dialog = null;
                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);

                builder.SetTitle(title);
                builder.SetOnDismissListener(new DialogInterfaceOnDismissListener(() =>
                {
                    // Only the first result counts. If a tapped choice already set true, this
                    // later dismissal does nothing; otherwise resultCallback receives false.
                    if (confirmTaskCompletion.TrySetResult(false))
                    {
                        resultCallback?.Invoke(false);
                    }
                }));

                // Inflated without a parent. Each view lookup below may return null and is
                // guarded.
                var view = activity.LayoutInflater.Inflate(ChoiceDialogLayoutId, null);

                var tvDescription = view?.FindViewById<TextView>(ChoiceDialogMessageId);
                if (tvDescription != null)
                {
                    tvDescription.Text = message;
                }

                var recyclerView = view?.FindViewById<RecyclerView>(ChoiceDialogListId);
                // The array order fixes the positions the switch below relies on: 0 is positive, 1
                // is neutral and 2 is negative. Tapping the third item, for example, calls
                // resultCallback(false), and the task still completes with true.
                var adapter = RecyclerAdapterFactory.Create<string>(
                    new[] { positiveButton, neutralButton, negativeButton },
                    BindChoiceButton,
                    ChoiceItemLayoutId,
                    (_, _, position, _) =>
                    {
                        // The dismiss listener runs later, from a posted message, so the choice's
                        // TrySetResult(true) below stands.
                        dialog?.Dismiss();

                        switch (position)
                        {
                            case 0:
                                resultCallback?.Invoke(true);
                                break;
                            case 1:
                                // The neutral choice runs only its own callback; resultCallback is
                                // not invoked for it.
                                neutralButtonCallback?.Invoke();
                                break;
                            case 2:
                                resultCallback?.Invoke(false);
                                break;
                        }

                        confirmTaskCompletion.TrySetResult(true);
                    });

                // The list is set up only when the layout contains the RecyclerView; without it
                // the dialog shows just the message.
                if (recyclerView != null)
                {
                    recyclerView.SetLayoutManager(new LinearLayoutManager(activity));
                }

                if (recyclerView != null)
                {
                    recyclerView.SetAdapter(adapter);
                }

                builder.SetView(view);
                // Assigned before showing, so the item-click handler captured above can dismiss
                // this dialog.
                dialog = builder.Create();

                // If the activity is finishing the dialog is never shown and the returned task
                // completes with false, no callback run.
                if (activity != null && !activity.IsFinishing)
                {
                    dialog.Show();
                }
                else
                {
                    confirmTaskCompletion.TrySetResult(false);
                }
            });

            // Completes when a choice is tapped, when the dialog is dismissed, or at once if the
            // dialog was never shown.
            return await confirmTaskCompletion.Task;
        }

        private void BindImageAttachSource(ChoiceViewHolder holder, IFileSource source, int position)
        {
            // Both views must exist in the item layout. The icon is set only for sources that
            // offer a Drawable icon, and the prompt is always set.
            var view = holder.GetView<ImageView>(ImageAttachIconId);
            var button = holder.GetView<Button>(ImageAttachPromptId);
            if (source is IIconFileSource<Drawable> drawable)
            {
                var content = drawable.Icon;
                view.SetImageDrawable(content);
            }

            button.Text = source.Prompt;
        }

        private void BindChoiceButton(ChoiceViewHolder holder, string text, int position)
        {
            // Sets the button text to the choice string at that position.
            holder.GetView<Button>(ChoiceButtonId).Text = text;
        }

        private string GetString(int resourceId)
        {
            // Uses the application context, so it works when no activity is current.
            return Android.App.Application.Context.GetString(resourceId);
        }

        public void Dispose()
        {
            ReleaseResources();
            GC.SuppressFinalize(this);
        }

        private void ReleaseResources()
        {
            // Nulling the field makes later DismissSnackBar calls no-ops, and lets the SnackBar
            // property create a new service if another snackbar is shown.
            snackBar?.Dispose();
            snackBar = null;

            var dialog = dimDialog.Dialog;
            if (dialog == null)
            {
                return;
            }

            dialog.Dispose();
        }

        /// <summary>
        /// Adapts a .NET Action to Android's dismiss-listener interface; deriving from
        /// Java.Lang.Object lets Android hold and call it.
        /// </summary>
        private class DialogInterfaceOnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            readonly Action action = null;

            public DialogInterfaceOnDismissListener(Action a)
            {
                action = a;
            }

            public void OnDismiss(IDialogInterface dialog)
            {
                action();
            }
        }

        /// <summary>
        /// The same adapter, for Android's cancel callback.
        /// </summary>
        private class DialogInterfaceOnCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            readonly Action action = null;

            public DialogInterfaceOnCancelListener(Action a)
            {
                action = a;
            }

            public void OnCancel(IDialogInterface dialog)
            {
                action();
            }
        }

        private static void ConfirmActionLogic(string positiveButton, string negativeButton, Action<bool> resultCallback, AndroidX.AppCompat.App.AlertDialog.Builder builder, TaskCompletionSource<bool> confirmTaskCompletion)
        {
            // Falls back to the OkButton resource when no text is given, so every message dialog
            // built here has a positive button.
            builder.SetPositiveButton(positiveButton ?? Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OkButton, (sender, args) =>
            {
                // A button press also dismisses the dialog; the dismiss listener runs afterward but
                // finds the result set, so it does not call resultCallback again.
                confirmTaskCompletion.TrySetResult(true);
                resultCallback?.Invoke(true);
            });

            // Without negative text the dialog has only the positive button.
            if (negativeButton != null)
            {
                builder.SetNegativeButton(negativeButton, (sender, args) =>
                {
                    // Same order as the positive button: the result is set first, so the dismiss
                    // listener that follows adds no second callback.
                    confirmTaskCompletion.TrySetResult(false);
                    resultCallback?.Invoke(false);
                });
            }
        }

        /// <summary>
        /// Builds the dialog but does not show it. Returns the dialog together with the task source
        /// that its buttons and its dismissal complete.
        /// </summary>
        private async Task<WaitDialog> CreateMessageDialogAsync(string message, string title, string positiveButton = null, string negativeButton = null, Action<bool> resultCallback = null)
        {
            var dialogTaskCompletion = new TaskCompletionSource<WaitDialog>();

            mainThreadDispatcher.Value.BeginInvokeOnMainThread(() =>
            {
                var confirmTaskCompletion = new TaskCompletionSource<bool>();
                // Falls back to the application context when no activity is current.
                Context context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? Android.App.Application.Context;

                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context, MessageDialogStyleId);
                builder.SetMessage(message);
                builder.SetTitle(title);
                ConfirmActionLogic(positiveButton, negativeButton, resultCallback, builder, confirmTaskCompletion);
                builder.SetOnDismissListener(new DialogInterfaceOnDismissListener(() =>
                {
                    if (confirmTaskCompletion.TrySetResult(false))
                    {
                        resultCallback?.Invoke(false);
                    }
                }));

                // The custom title view set below uses the resource color, text size and padding.
                // Size and padding fall back to 0 when Resources is null, and the bottom padding
                // is always 0.
                var textView = new TextView(context);
                textView.SetText(title, TextView.BufferType.Normal);
                textView.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, MessageTitleColorId)));
                textView.SetTextSize(Android.Util.ComplexUnitType.Px, context?.Resources?.GetDimensionPixelSize(MessageTitleTextSizeId) ?? 0);
                var padding = context?.Resources?.GetDimensionPixelSize(MessageTitlePaddingId) ?? 0;
                textView.SetPadding(padding, padding, padding, 0);

                var dialog = builder.Create();
                dialog.SetCustomTitle(textView);

                // The buttons exist only once the dialog is shown, so their colors are applied in
                // ShowEvent. The handler unsubscribes in finally, so it runs on the first show
                // only, even if a lookup throws.
                EventHandler onShow = null;
                onShow = (sender, args) =>
                {
                    try
                    {
                        Context buttonContext = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? Android.App.Application.Context;
                        var positiveColor = new Android.Graphics.Color(ContextCompat.GetColor(buttonContext, PositiveButtonColorId));
                        var negativeColor = new Android.Graphics.Color(ContextCompat.GetColor(buttonContext, NegativeButtonColorId));

                        var positive = dialog.GetButton((int)DialogButtonType.Positive);
                        positive?.SetTextColor(positiveColor);
                        // The button text size is fixed at 14sp, regardless of resources.
                        positive?.SetTextSize(Android.Util.ComplexUnitType.Sp, 14f);

                        var negative = dialog.GetButton((int)DialogButtonType.Negative);
                        negative?.SetTextColor(negativeColor);
                        negative?.SetTextSize(Android.Util.ComplexUnitType.Sp, 14f);
                    }
                    finally
                    {
                        dialog.ShowEvent -= onShow;
                    }
                };
                dialog.ShowEvent += onShow;

                var modalDialog = new WaitDialog
                {
                    Dialog = dialog,
                    TaskCompletionSource = confirmTaskCompletion
                };

                dialogTaskCompletion.TrySetResult(modalDialog);
            });

            // ConfigureAwait(false) means the caller may resume off the main thread after the
            // dialog is created.
            return await dialogTaskCompletion.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Shows a confirmation message and returns whether it was confirmed
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="confirmButtonText"></param>
        /// <param name="cancelButtonText"></param>
        /// <param name="isDelete"></param>
        /// <returns>Task</returns>
        public async Task<bool> ShowConfirmDialogAsync(string message, string title, string confirmButtonText, string cancelButtonText, bool isDelete = false)
        {
            // The neutral text is null, so the list still has three items and position 2 is the
            // cancel choice; isDelete is not used. Confirmed is the first choice, as the result callback reports it.
            var confirmationResponse = false;
            await ShowMessage(message, title, confirmButtonText, cancelButtonText, null, null, result => confirmationResponse = result);
            // Stays false when no activity is current, because ShowMessage returns before any
            // callback, and also when the dialog is dismissed without a choice.
            return confirmationResponse;
        }

        public async Task ShowMessageBox(string message, string title)
        {
            // Uses the two-argument ShowMessage: an OK button only, with no callback.
            await ShowMessage(message, title);
        }
    }
}
