/*
 * Extends the dialog contract with a wait indicator and its state flag, an attachment-source
 * picker and an email form. It adds dialogs with a clickable message, a blocking message,
 * three-button and confirm dialogs, and a technical-issues dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IExtendedDialogService : IDialogService
    {
        bool IsWaitShowing { get; }

        Task<bool> ShowImageAttachSourcesAsync(string title, IList<AttachmentSource> sources, Action<AttachmentSource> onSelected = null);

        Task<bool> ShowEmailFormAsync(string recipient, string subject, string body, string attachmentPath, string title, Action<bool> onResult = null);

        void ShowDialogWithClickableMessage(string title, string message, string clickableText, string buttonText, Action onClick, string secondaryButtonText = null, Action<bool> onResult = null);

        Task ShowWaitAsync();

        Task DismissWaitAsync();

        /// <summary>
        /// The blocking message and its dismissal are synchronous, unlike the async wait pair, and
        /// are called as a pair.
        /// </summary>
        void ShowBlockingMessage(string title, string message, string buttonText, Action<bool> onResult);

        void DismissBlockingMessage();

        /// <summary>
        /// This ShowMessage adds a neutral button with its own Action beside the accept or cancel
        /// result callback.
        /// </summary>
        Task<bool> ShowMessage(string title, string message, string acceptText, string cancelText, string neutralText, Action onNeutral, Action<bool> onResult);

        Task<bool> ShowConfirmDialogAsync(string title, string message, string acceptText, string cancelText, bool isDestructive = false);

        Task ShowTechnicalIssuesDialogAsync(Action onDismissed = null);
    }
}
