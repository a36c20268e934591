/*
 * Shows native Android dialogs, a loading overlay and a snackbar for the app's dialog-service
 * interfaces. Simple message and error dialogs go through CreateDialogAsync, which builds a themed
 * AlertDialog on the main thread and returns a DialogState pairing that dialog with a
 * TaskCompletionSource<bool>; the caller then hands it to AwaitDialogAsync. The three-choice and
 * email-form dialogs build their own dialogs and complete their own TaskCompletionSource from
 * click, dismiss or cancel listeners. Every listener completes its task with TrySetResult, so the
 * first outcome wins and later calls are ignored. Dispose releases the snackbar and the dialog
 * held in currentDialog.
 */
namespace App.Claims;

using System;
using System.Threading;
using System.Threading.Tasks;
using global::Android.App;
using global::Android.Content;
using global::Android.Graphics;
using global::Android.Graphics.Drawables;
using global::Android.Util;
using global::Android.Views;
using global::Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Microsoft.Maui.ApplicationModel;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

/// <summary>
/// Provides native android user interaction services
/// </summary>
public partial class DialogService2 : IExtendedDialogService, IDialogService, IDisposable
{
    /// <summary>
    /// These ints are passed straight to theme, color, dimension, layout and view lookups, so each
    /// must be the id of a resource of the matching kind in the app package.
    /// </summary>
    private const int DialogThemeId = 2132017480;
    private const int TitleTextColorId = 2131099873;
    private const int TitleTextSizeId = 2131165416;
    private const int TitlePaddingId = 2131166190;
    private const int PositiveButtonColorId = 2131099871;
    private const int NegativeButtonColorId = 2131099870;
    private const int ChoiceDialogLayoutId = 2131558735;
    private const int ChoiceDialogMessageId = 2131363095;
    private const int ChoiceDialogListId = 2131363140;
    private const int ChoiceItemLayoutId = 2131558734;
    private const int ChoiceItemTextId = 2131363238;
    private const int AttachmentIconId = 2131362027;
    private const int AttachmentPromptId = 2131362024;
    private const int EmailFormLayoutId = 2131558498;
    private const int EmailSubjectId = 2131363838;
    private const int EmailBodyId = 2131362488;

    /// <summary>
    /// Both services are wrapped in Lazy, so they are resolved on first use rather than at
    /// construction.
    /// </summary>
    private readonly Lazy<ILoggingService> loggingService;
    private readonly Lazy<IMainThreadDispatcher> mainThread;
    /// <summary>
    /// Cancelled in ShowSnackbar before a new snackbar is queued.
    /// </summary>
    private CancellationTokenSource waitCancelationTokenSource;
    /// <summary>
    /// A struct, so it is never null itself; CleanUp disposes its dialog only when that field is
    /// non-null.
    /// </summary>
    private DialogState currentDialog;
    private SnackbarService snackbarService;

    /// <summary>
    /// Initializes a new instance of the <see cref="DialogService2"/> class.
    /// </summary>
    /// <param name="loggingService"><see cref="ILoggingService"/> object</param>
    /// <param name="mainThread"><see cref="IMainThreadDispatcher"/> object</param>
    public DialogService2(Lazy<ILoggingService> loggingService, Lazy<IMainThreadDispatcher> mainThread)
    {
        this.loggingService = loggingService;
        this.mainThread = mainThread;
    }

    /// <inheritdoc/>
    public bool IsWaitShowing => LoadingOverlay.Instance.IsVisible;

    /// <summary>
    /// Created on first access and created again after CleanUp has set the backing field to null.
    /// </summary>
    private SnackbarService Snackbar
    {
        get
        {
            this.snackbarService ??= new SnackbarService();
            return this.snackbarService;
        }
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        this.CleanUp();
        GC.SuppressFinalize(this);
    }

    /// <inheritdoc/>
    public Task ShowWaitAsync()
    {
        try
        {
            var activity = Platform.CurrentActivity;
            // Returns the overlay's own task, so awaiting callers wait for it to finish showing.
            return LoadingOverlay.Instance.Show2(activity);
        }
        catch (Java.Lang.IllegalArgumentException)
        {
            // An IllegalArgumentException from the overlay becomes a completed task, so the caller
            // carries on without the overlay.
            return Task.CompletedTask;
        }
    }

    /// <inheritdoc/>
    public Task DismissWaitAsync()
    {
        try
        {
            var activity = Platform.CurrentActivity;
            return LoadingOverlay.Instance.HideAsync(activity);
        }
        catch (Java.Lang.IllegalArgumentException)
        {
            // Hiding fails quietly in the same way as showing.
            return Task.CompletedTask;
        }
    }

    /// <inheritdoc/>
    public async Task ShowError(string message, string title, string buttonTitle, Action onDismissed)
    {
        var pendingAction = onDismissed;
        // Clearing pendingAction after the first call makes onDismissed run at most once per
        // dialog.
        Action<bool> onResult = _ =>
        {
            pendingAction?.Invoke();
            pendingAction = null;
        };

        // Awaiting here yields the dialog and its result source, which are built on the main
        // thread, before AwaitDialogAsync receives them.
        var dialogState = await this.CreateDialogAsync(message, title, buttonTitle, null, onResult);
        await this.AwaitDialogAsync(dialogState);
    }

    /// <inheritdoc/>
    public async Task ShowError(Exception exception, string title, string buttonTitle, Action onDismissed)
    {
        var pendingAction = onDismissed;
        // Same run-once guard as in the message overload.
        Action<bool> onResult = _ =>
        {
            pendingAction?.Invoke();
            pendingAction = null;
        };

        // The exception message becomes the dialog body.
        var dialogState = await this.CreateDialogAsync(exception.Message, title, buttonTitle, null, onResult);

        // Refit.ApiException is not logged. Any other exception is logged as handled after the
        // dialog is built and before the wait for it.
        if (exception is not Refit.ApiException)
        {
            await this.loggingService.Value.LogHandledExceptionAsync(exception);
        }

        await this.AwaitDialogAsync(dialogState);
    }

    /// <inheritdoc/>
    public async Task ShowMessage(string title, string message)
    {
        var dialogState = await this.CreateDialogAsync(title, message, null, null, null);
        await this.AwaitDialogAsync(dialogState);
    }

    /// <summary>
    /// Show Show Message.
    /// </summary>
    /// <param name="message">message.</param>
    /// <param name="title">Message title.</param>
    /// <param name="buttonTitle">button title.</param>
    /// <param name="onDismissed">Callback when user clicked on the button.</param>
    /// <returns>Task.</returns>
    public async Task ShowMessage(string message, string title, string buttonTitle, Action onDismissed)
    {
        var pendingAction = onDismissed;
        // Clearing pendingAction keeps the caller's callback from firing more than once.
        Action<bool> onResult = _ =>
        {
            pendingAction?.Invoke();
            pendingAction = null;
        };

        var dialogState = await this.CreateDialogAsync(message, title, buttonTitle, null, onResult);
        await this.AwaitDialogAsync(dialogState);
    }

    /// <summary>
    /// show Message.
    /// </summary>
    /// <param name="message">message.</param>
    /// <param name="title">Message title.</param>
    /// <param name="buttonTitle">button title.</param>
    /// <param name="cancelTitle">button title.</param>
    /// <param name="neutralButtonTitle">neutral button title.</param>
    /// <param name="onOkDismissed">Callback when user clicked the second choice.</param>
    /// <param name="onDismissed">Callback when user clicked on the button.</param>
    /// <returns>Task.</returns>
    public async Task<bool> ShowMessage(
        string message,
        string title,
        string buttonTitle,
        string cancelTitle,
        string neutralButtonTitle,
        Action onOkDismissed,
        Action<bool> onDismissed)
    {
        // Without a current activity, no dialog is built, no callback runs, and the result is
        // false.
        var activity = Platform.CurrentActivity;
        if (activity == null)
        {
            return false;
        }

        // Completed by the first of a row click, a dismissal, or the finishing-activity check
        // below.
        var dialogClickTask = new TaskCompletionSource<bool>();

        await this.mainThread.Value.InvokeOnMainThreadAsync(() =>
        {
            // Declared before the adapter so the click handler can dismiss the dialog. It is
            // assigned by builder.Create() below, before the dialog is shown and can be clicked.
            AlertDialog dialog = null;
            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle(title);
            // onDismissed(false) runs only when TrySetResult succeeds. A dismissal that follows a
            // recorded row click therefore does not call it a second time.
            builder.SetOnDismissListener(new DismissListener(() =>
            {
                if (dialogClickTask.TrySetResult(false))
                {
                    onDismissed?.Invoke(false);
                }
            }));

            var view = activity.LayoutInflater.Inflate(ChoiceDialogLayoutId, null);
            var messageView = view?.FindViewById<TextView>(ChoiceDialogMessageId);

            if (messageView != null)
            {
                messageView.Text = message;
            }

            var recyclerView = view?.FindViewById<RecyclerView>(ChoiceDialogListId);

            // The rows appear in a fixed order, and the click position selects the callback.
            // Position 0 (buttonTitle) calls onDismissed(true), 1 (neutralButtonTitle) calls
            // onOkDismissed, and 2 (cancelTitle) calls onDismissed(false). The task result is true
            // for any row. For example, tapping the cancelTitle row calls onDismissed(false), yet
            // the method returns true.
            var adapter = RecyclerAdapterFactory.Create<string>(
                new[] { buttonTitle, neutralButtonTitle, cancelTitle },
                this.BindChoiceItem,
                ChoiceItemLayoutId,
                (_, _, position, _) =>
                {
                    dialog?.Dismiss();
                    switch (position)
                    {
                        case 0:
                            onDismissed?.Invoke(true);
                            break;
                        case 1:
                            onOkDismissed?.Invoke();
                            break;
                        case 2:
                            onDismissed?.Invoke(false);
                            break;
                    }

                    dialogClickTask.TrySetResult(true);
                });

            // The inflated layout may lack the list view, so both the layout manager and the
            // adapter are set only when it is found.
            if (recyclerView != null)
            {
                recyclerView.SetLayoutManager(new LinearLayoutManager(activity));
            }

            if (recyclerView != null)
            {
                recyclerView.SetAdapter(adapter);
            }

            builder.SetView(view);
            dialog = builder.Create();
            // A dialog is never shown on an activity that is finishing: the result is then false.
            if (activity != null && !activity.IsFinishing)
            {
                dialog.Show();
            }
            else
            {
                dialogClickTask.TrySetResult(false);
            }
        });

        // The main-thread work has finished by this point, but the result arrives later from a
        // listener.
        return await dialogClickTask.Task;
    }

    /// <inheritdoc/>
    public async Task<bool> ShowConfirmDialogAsync(
        string message,
        string title,
        string okText,
        string cancelText,
        bool footerLinkUnderlined = false)
    {
        return await this.ShowMessage(message, title, okText, cancelText, null);
    }

    /// <inheritdoc/>
    public async Task ShowMessageBox(string title, string message)
    {
        await this.ShowMessage(title, message);
    }

    /// <inheritdoc/>
    public async Task<bool> ShowEmailFormAsync(
        string title,
        string subject,
        string body,
        string positiveText,
        string negativeText,
        Action<bool> onDismissed = null)
    {
        var currentActivity = Platform.CurrentActivity;
        if (currentActivity == null)
        {
            return false;
        }

        // Completed by the positive or negative button through SetMessageDialogButtons, or by the
        // cancel listener.
        var dialogTask = new TaskCompletionSource<bool>();

        var supportEmailDialogBox = new AlertDialog.Builder(currentActivity);
        supportEmailDialogBox.SetCancelable(true);
        supportEmailDialogBox.SetTitle(title);
        // Because the dialog is cancelable, a back press or an outside tap reports false to both
        // the task and onDismissed.
        supportEmailDialogBox.SetOnCancelListener(
            new CancelListener(() =>
            {
                dialogTask.TrySetResult(false);
                onDismissed?.Invoke(false);
            }));
        // The positive label falls back to "OK" when positiveText is null, and the negative button
        // is added only when negativeText is non-null.
        SetMessageDialogButtons(positiveText, negativeText, onDismissed, supportEmailDialogBox, dialogTask);

        var dialogView = currentActivity.LayoutInflater.Inflate(EmailFormLayoutId, null);

        var subjectView = dialogView?.FindViewById<TextView>(EmailSubjectId);
        var bodyView = dialogView?.FindViewById<TextView>(EmailBodyId);

        if (subjectView != null)
        {
            subjectView.Text = subject;
        }

        if (bodyView != null)
        {
            bodyView.Text = body;
        }

        supportEmailDialogBox.SetView(dialogView);

        var dialog = supportEmailDialogBox.Create();
        // The dialog is shown only while the activity is not finishing. Otherwise the method
        // returns false without waiting for dialogTask.
        if (currentActivity is not null && !currentActivity.IsFinishing)
        {
            // Show is marshalled to the main thread, and the method then waits until a button or
            // the cancel listener sets the result.
            await this.mainThread.Value.InvokeOnMainThreadAsync(dialog.Show);
            return await dialogTask.Task;
        }

        return false;
    }

    /// <inheritdoc/>
    public async Task ShowTechnicalIssuesDialogAsync(Action onOkDismissed = null)
    {
        // The arguments follow ShowMessage(message, title, buttonTitle, onDismissed).
        // ConfigureAwait(false) lets the continuation run off the caller's context.
        await this.ShowMessage(
                        this.GetString(Resource.String.explore_contactUs_tvNoNetwork),
                        this.GetString(Resource.String.common_technical_error_message),
                        this.GetString(Resource.String.common_ok),
                        onOkDismissed).ConfigureAwait(false);
    }

    /// <summary>
    /// The icon is set only when the source implements IIconFileSource&lt;Drawable&gt;. The prompt
    /// text is set for every source.
    /// </summary>
    private void BindAttachmentItem(ChoiceViewHolder holder, AttachmentSource source, int position)
    {
        var iconView = holder.FindView<ImageView>(AttachmentIconId);
        var promptView = holder.FindView<Button>(AttachmentPromptId);

        if (source is IIconFileSource<Drawable> iconSource)
        {
            iconView.SetImageDrawable(iconSource.Icon);
        }

        promptView.Text = source.Prompt;
    }

    /// <summary>
    /// Disposes the snackbar if one was created and clears the field, so a later Snackbar access
    /// creates a fresh one. It then disposes the dialog stored in currentDialog.
    /// </summary>
    private void CleanUp()
    {
        if (!ReferenceEquals(this.snackbarService, null))
        {
            this.snackbarService.Dispose();
        }

        this.snackbarService = null;

        var dialog = this.currentDialog.dialog;
        if (ReferenceEquals(dialog, null))
        {
            return;
        }

        dialog.Dispose();
    }

    /// <summary>
    /// Each button sets the task result before invoking onDismissed: the positive button reports
    /// true and the negative button reports false.
    /// </summary>
    private static void SetMessageDialogButtons(string buttonTitle, string cancelText, Action<bool> onDismissed, AlertDialog.Builder dialogBuilder, TaskCompletionSource<bool> dialogTask)
    {
        dialogBuilder.SetPositiveButton(buttonTitle ?? "OK", (_, _) =>
        {
            dialogTask.TrySetResult(true);
            onDismissed?.Invoke(true);
        });

        if (cancelText != null)
        {
            dialogBuilder.SetNegativeButton(cancelText, (_, _) =>
            {
                dialogTask.TrySetResult(false);
                onDismissed?.Invoke(false);
            });
        }
    }

    /// <summary>
    /// Builds the dialog but does not show it. The work is posted with BeginInvokeOnMainThread, and
    /// its result comes back through dialogStateTask, so the await below completes only after the
    /// main thread has run the lambda.
    /// </summary>
    private async Task<DialogState> CreateDialogAsync(string message, string title, string buttonTitle = null, string cancelText = null, Action<bool> onDismissed = null)
    {
        var dialogStateTask = new TaskCompletionSource<DialogState>();

        this.mainThread.Value.BeginInvokeOnMainThread(() =>
        {
            var dialogTask = new TaskCompletionSource<bool>();
            // Falls back to the application context when no activity is current.
            Context context = Platform.CurrentActivity ?? Application.Context;

            // DialogThemeId is passed as the builder's theme, so the dialog uses that style rather
            // than the context's default.
            var builder = new AlertDialog.Builder(context, DialogThemeId);
            builder.SetMessage(message);
            builder.SetTitle(title);
            SetMessageDialogButtons(buttonTitle, cancelText, onDismissed, builder, dialogTask);
            // Dismissing without a button press reports false. After a button press TrySetResult
            // fails, so onDismissed is not called a second time.
            builder.SetOnDismissListener(new DismissListener(() =>
            {
                if (dialogTask.TrySetResult(false))
                {
                    onDismissed?.Invoke(false);
                }
            }));

            TextView titleView = new TextView(context);
            titleView.SetText(title, TextView.BufferType.Normal);

            var colorValue = ContextCompat.GetColor(context, TitleTextColorId);
            titleView.SetTextColor(new Color(colorValue));
            // The dimension is read in pixels and applied with ComplexUnitType.Px, so it is not
            // scaled a second time. If the resources are unavailable, the size falls back to 0.
            titleView.SetTextSize(ComplexUnitType.Px, context?.Resources?.GetDimensionPixelSize(TitleTextSizeId) ?? 0);

            var margin = context?.Resources?.GetDimensionPixelSize(TitlePaddingId) ?? 0;

            // The title is padded on the left, top and right with the same dimension, and the
            // bottom stays at 0 so the title sits close to the message.
            titleView.SetPadding(margin, margin, margin, 0);

            var dialog = builder.Create();
            dialog.SetCustomTitle(titleView);

            // AlertDialog buttons exist only once the dialog has been shown, so styling is
            // deferred to the first ShowEvent. The handler unsubscribes in finally, so it runs at
            // most once, even if styling throws.
            void StyleButtons(object sender, EventArgs e)
            {
                try
                {
                    // The colors are resolved when the dialog is shown, from the activity that is
                    // current at that time, or from the application context.
                    var positiveColor = new Color(ContextCompat.GetColor(Platform.CurrentActivity ?? Application.Context, PositiveButtonColorId));
                    var negativeColor = new Color(ContextCompat.GetColor(Platform.CurrentActivity ?? Application.Context, NegativeButtonColorId));

                    var positiveButton = dialog.GetButton((int)DialogButtonType.Positive);
                    positiveButton?.SetTextColor(positiveColor);
                    // Both buttons are set to 14 sp. A button that is absent, such as the negative
                    // one when no cancelText was given, is skipped by the null-conditional call.
                    positiveButton?.SetTextSize(ComplexUnitType.Sp, 14);

                    var negativeButton = dialog.GetButton((int)DialogButtonType.Negative);
                    negativeButton?.SetTextColor(negativeColor);
                    negativeButton?.SetTextSize(ComplexUnitType.Sp, 14);
                }
                finally
                {
                    dialog.ShowEvent -= StyleButtons;
                }
            }

            dialog.ShowEvent += StyleButtons;

            // The dialog and its result source travel together, so the await side can show the
            // dialog and await the button outcome.
            dialogStateTask.TrySetResult(new DialogState { dialog = dialog, resultSource = dialogTask });
        });

        return await dialogStateTask.Task.ConfigureAwait(false);
    }

    private string GetString(int resourceId)
    {
        return global::Android.App.Application.Context.GetString(resourceId);
    }

    private void ShowSnackbar(string title, int icon, Action cancelAction, string message, Action confirmAction, bool allowCancel)
    {
        // Cancels any pending wait token before the snackbar is queued.
        this.waitCancelationTokenSource?.Cancel();

        this.mainThread.Value.BeginInvokeOnMainThread(() =>
        {
            // The Snackbar property creates the service on first use, on the main thread inside
            // this posted action.
            this.Snackbar.ShowMessage(title, message, icon, confirmAction, cancelAction, allowCancel);
            this.Snackbar.ShowIfEnabled();
        });
    }

    private void BindChoiceItem(ChoiceViewHolder holder, string text, int position)
    {
        // Each choice row shows its label on a Button view looked up by ChoiceItemTextId.
        holder.FindView<Button>(ChoiceItemTextId).Text = text;
    }

    /// <summary>
    /// Wraps an Action as a Java dismiss listener. It derives from Java.Lang.Object because .NET
    /// for Android requires that base for implementations of Java interfaces.
    /// </summary>
    private sealed class DismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        private readonly Action onDismiss;

        public DismissListener(Action onDismiss)
        {
            this.onDismiss = onDismiss;
        }

        public void OnDismiss(IDialogInterface dialog)
        {
            this.onDismiss.Invoke();
        }
    }

    /// <summary>
    /// Wraps an Action as a Java cancel listener. Android calls it when a cancelable dialog is
    /// closed by back or an outside tap.
    /// </summary>
    private sealed class CancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
    {
        private readonly Action onCancel;

        public CancelListener(Action onCancel)
        {
            this.onCancel = onCancel;
        }

        public void OnCancel(IDialogInterface dialog)
        {
            this.onCancel.Invoke();
        }
    }

    /// <summary>
    /// Pairs a built dialog with the source that its buttons and dismiss listener complete.
    /// </summary>
    private struct DialogState
    {
        public AlertDialog dialog;
        public TaskCompletionSource<bool> resultSource;
    }
}
