/*
 * Dialog contract: errors from text or from an exception, messages with an optional button and
 * dismiss callback, a two-button message returning a bool, and a message box.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IDialogService
    {
        Task ShowError(string title, string message, string buttonText, Action onDismissed);

        Task ShowError(Exception exception, string title, string buttonText, Action onDismissed);

        Task ShowMessage(string title, string message);

        Task ShowMessage(string title, string message, string buttonText, Action onDismissed);

        Task<bool> ShowMessage(string title, string message, string acceptText, string cancelText, Action<bool> onResult);

        Task ShowMessageBox(string title, string message);
    }
}
