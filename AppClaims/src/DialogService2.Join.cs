/*
 * Adds the message, blocking-message and attachment-source dialogs to DialogService2. Most of them
 * build a dialog with CreateDialogAsync. AwaitDialogAsync then shows it on the main thread and
 * waits for its result source, which a button press or a dismiss completes. The blocking message
 * keeps its dialog in currentDialog so that DismissBlockingMessage can close it later.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.ApplicationModel;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

/// <summary>
/// The members of IDialogService/IExtendedDialogService that DialogService2 calls or owes and no piece of it
/// defines, on its own dialog helpers (as AndroidDialogService does them).
/// </summary>
public partial class DialogService2
{
    public async Task<bool> ShowMessage(string message, string title, string buttonTitle, string cancelText, Action<bool> onDismissed)
    {
        // Resolves true for the positive button and false for the negative button or any other
        // dismiss.
        return await this.AwaitDialogAsync(await this.CreateDialogAsync(message, title, buttonTitle, cancelText, onDismissed));
    }

    public void ShowBlockingMessage(string title, string message, string buttonText, Action<bool> onResult)
    {
        this.mainThread.Value.BeginInvokeOnMainThread(async () =>
        {
            // DismissBlockingMessage reads this stored state, and a second call replaces the
            // stored dialog.
            this.currentDialog = await this.CreateDialogAsync(message, title, buttonText, null, onResult);
            // Because it is not cancelable, back or an outside tap cannot close it; only a button
            // or DismissBlockingMessage can.
            this.currentDialog.dialog.SetCancelable(false);
            await this.AwaitDialogAsync(this.currentDialog);
        });
    }

    public void DismissBlockingMessage()
    {
        // Before any blocking message has been shown, dialog is null and the call does nothing.
        this.mainThread.Value.BeginInvokeOnMainThread(() => this.currentDialog.dialog?.Dismiss());
    }

    public async void ShowDialogWithClickableMessage(string title, string message, string clickableText, string buttonText, Action onClick, string secondaryButtonText = null, Action<bool> onResult = null)
    {
        // onClick runs only when the positive button was pressed, and onResult then runs with true
        // whatever the answer was.
        if (await this.ShowMessage(message, title, buttonText, secondaryButtonText, null))
        {
            onClick?.Invoke();
        }

        onResult?.Invoke(true);
    }

    public async Task<bool> ShowImageAttachSourcesAsync(string title, IList<AttachmentSource> sources, Action<AttachmentSource> onSelected = null)
    {
        var activity = Platform.CurrentActivity;
        if (activity == null)
        {
            return false;
        }

        var selected = new TaskCompletionSource<bool>();
        await this.mainThread.Value.InvokeOnMainThreadAsync(() =>
        {
            AlertDialog dialog = null;
            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle(title);
            builder.SetOnDismissListener(new DismissListener(() => selected.TrySetResult(false)));
            var list = new RecyclerView(activity);
            list.SetLayoutManager(new LinearLayoutManager(activity));
            list.SetAdapter(RecyclerAdapterFactory.Create<AttachmentSource>(sources, this.BindAttachmentItem, ChoiceItemLayoutId, (_, _, position, _) =>
            {
                // The result is set before Dismiss, so the dismiss listener's later
                // TrySetResult(false) is ignored and the awaited value stays true.
                selected.TrySetResult(true);
                dialog?.Dismiss();
                onSelected?.Invoke(sources[position]);
            }));
            builder.SetView(list);
            dialog = builder.Create();
            if (!activity.IsFinishing)
            {
                dialog.Show();
            }
            else
            {
                // A finishing activity gets no dialog, and the result is false.
                selected.TrySetResult(false);
            }
        });

        return await selected.Task;
    }

    private async Task<bool> AwaitDialogAsync(DialogState state)
    {
        await this.mainThread.Value.InvokeOnMainThreadAsync(state.dialog.Show);
        return await state.resultSource.Task;
    }
}
