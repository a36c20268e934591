using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// The style of a snack bar.
    /// </summary>
    public enum SnackBarStyle
    {
        /// <summary>
        /// The default style.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The success style.
        /// </summary>
        Success = 1,

        /// <summary>
        /// The error style.
        /// </summary>
        Error = 2,
    }

    /// <summary>
    /// The duration of a toast.
    /// </summary>
    public enum ToastDuration
    {
        /// <summary>
        /// A short toast.
        /// </summary>
        Short = 0,

        /// <summary>
        /// A long toast.
        /// </summary>
        Long = 1,
    }

    /// <summary>
    /// Extends IDialogService with wait dialogs, snack bars, toasts and blocking messages.
    /// ShowWaitAsync and DismissWaitAsync are meant to be used as a pair, and IsWaitShowing reports
    /// the current state. Most snack bar members return void, so the call does not wait for display
    /// or dismissal; results arrive only through the callbacks. The clickable-text variants state
    /// that they do nothing useful without a callback. Snack bar overloads differ either by
    /// SnackBarStyle or by an explicit TimeSpan duration. Pass isTopPresenter as true on screens
    /// that have bottom navigation, so the bar is not hidden behind it. DismissSnackBar(string)
    /// dismisses only the bar whose message matches. The seven-argument ShowMessage overload has
    /// the same name as the IDialogService overloads; because its parameter list differs, overload
    /// resolution depends on argument types and count. ShowConfirmDialogAsync with isInverted set
    /// reverses which direction counts as accept.
    /// </summary>
    public interface IUserFeedbackService : IDialogService
    {
        /// <summary>
        /// Gets a value indicating whether a wait dialog is showing.
        /// </summary>
        bool IsWaitShowing { get; }

        /// <summary>
        /// Shows the image attach sources asynchronously.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="sources">The sources.</param>
        /// <param name="selectedAction">Action to be performed when user has selected a source.</param>
        /// <returns>A task.</returns>
        Task<bool> ShowImageAttachSourcesAsync(string title, IList<IFileSource> sources, Action<IFileSource> selectedAction = null);

        /// <summary>
        /// Performs an action when a user has chosen to send an email.
        /// </summary>
        /// <param name="title">The title to show for the dialog.</param>
        /// <param name="subtitle">The subtitle.</param>
        /// <param name="acceptText">The text to show for the accept button.</param>
        /// <param name="cancelText">The text to show for the cancel button.</param>
        /// <param name="actionTitle">The title of the action.</param>
        /// <param name="sentCallback">Callback to perform when email has been sent.</param>
        /// <returns>A task that may result in sending an email.</returns>
        Task<bool> ShowEmailFormAsync(string title, string subtitle, string acceptText, string cancelText, string actionTitle, Action<bool> sentCallback = null);

        /// <summary>
        /// Shows a message with clickable text.
        /// </summary>
        /// <param name="title">The title of the message.</param>
        /// <param name="message">The message to display.</param>
        /// <param name="clickableText">The text to make clickable.</param>
        /// <param name="positiveButtonText">The text for the accepting button.</param>
        /// <param name="communicate"> Action to perform when the accept button is clicked. </param>
        /// <param name="negativeButtonText">The text for the canceling button.</param>
        /// <param name="sentCallback"> A call back to be called when action is sucessfully completed . </param>
        void ShowDialogWithClickableMessage(
            string title,
            string message,
            string clickableText,
            string positiveButtonText,
            Action communicate,
            string negativeButtonText = null,
            Action<bool> sentCallback = null);

        /// <summary>
        /// Shows a wait message in the center of the device.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        Task ShowWaitAsync();

        /// <summary>
        /// Dismisses the wait message in the center of the device.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        Task DismissWaitAsync();

        /// <summary>
        /// Shows the snack bar with an optional action.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="style">The style.</param>
        /// <param name="actionText"> The title of the snack bar action. </param>
        /// <param name="snackbarAction"> An optional callback for the action . </param>
        /// <param name="isTopPresenter">Used to display the snackbar above the bottom navigation.
        /// Eg. In the main screen and fallback screen.
        /// </param>
        void ShowSnackBar(
            string message,
            SnackBarStyle style,
            string actionText = null,
            Action snackbarAction = null,
            bool isTopPresenter = false);

        /// <summary>
        /// Shows the snack bar with an optional action.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="actionText"> The title of the snack bar action. </param>
        /// <param name="snackbarAction"> An optional callback for the action . </param>
        /// <param name="isTopPresenter">Used to display the snackbar above the bottom navigation.
        /// Eg. In the main screen and fallback screen.
        /// </param>
        void ShowSnackBar(
            string message,
            TimeSpan duration,
            string actionText = null,
            Action snackbarAction = null,
            bool isTopPresenter = false);

        /// <summary>
        /// Shows the snack bar with callback.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="style">The style.</param>
        /// <param name="action">The action.</param>
        /// <param name="actionText"> The title of the snack bar action. </param>
        /// <param name="dissmissedAction"> Callback when dismissed. </param>
        /// <param name="isTopPresenter">Used to display the snackbar above the bottom navigation.
        /// Eg. In the main screen and fallback screen.
        /// </param>
        void ShowSnackBar(
          string message,
          SnackBarStyle style,
          Action action,
          string actionText = null,
          Action dissmissedAction = null,
          bool isTopPresenter = false);

        /// <summary>
        /// Shows the snack bar with clickable text. Doesn't work without callback.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="clickableText">The clickable text.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="style">The style.</param>
        /// <param name="actionText"> The title of the snack bar action. </param>
        /// <param name="dissmissedAction"> Callback when dismissed. </param>
        /// <param name="isTopPresenter">Used to display the snackbar above the bottom navigation.
        /// Eg. In the main screen and fallback screen.
        /// </param>
        void ShowSnackBarWithClickableText(
            string message,
            string clickableText,
            Action callback,
            SnackBarStyle style,
            string actionText = null,
            Action dissmissedAction = null,
            bool isTopPresenter = false);

        /// <summary>
        /// Shows the snack bar with clickable text. Doesn't work without callback.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="clickableText">The clickable text.</param>
        /// <param name="action">The action.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="actionText"> The title of the snack bar action. </param>
        /// <param name="dissmissedAction"> Callback when dismissed. </param>
        /// <param name="isTopPresenter">Used to display the snackbar above the bottom navigation.
        /// Eg. In the main screen and fallback screen.
        /// </param>
        void ShowSnackBarWithClickableText(
            string message,
            string clickableText,
            Action action,
            TimeSpan duration,
            string actionText = null,
            Action dissmissedAction = null,
            bool isTopPresenter = false);

        /// <summary>
        /// Shows the toast.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="length">The length.</param>
        void ShowToast(string message, ToastDuration length = ToastDuration.Short);

        /// <summary>
        /// Shows the blocking message box.
        /// </summary>
        /// <param name="title"> Message box title. </param>
        /// <param name="message"> Message to display. </param>
        /// <param name="button"> Button text. </param>
        /// <param name="action"> Action to perform on dismissal. True if click, otherwise false. </param>
        void ShowBlockingMessage(
            string title,
            string message,
            string button,
            Action<bool> action);

        /// <summary>
        /// Dismisses the blocking message box if it is showing.
        /// </summary>
        void DismissBlockingMessage();

        /// <summary>
        /// Dismisses the snack bar if it is showing.
        /// </summary>
        void DismissSnackBar();

        /// <summary>
        /// Dismisses the specific snack bar if it is showing.
        /// </summary>
        /// <param name="message"> The snackbar message to dismiss.</param>
        void DismissSnackBar(string message);

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="subMessage">The sub message.</param>
        /// <param name="positiveButton">The positive button.</param>
        /// <param name="negativeButton">The negative button.</param>
        /// <param name="communicate"> Action to perform on dismissal. </param>
        /// <param name="sentCallback"> Call back to perform when action successfully sent.</param>
        /// <returns>An awaitable task that may perform action.</returns>
        Task<bool> ShowMessage(
            string title,
            string message,
            string subMessage,
            string positiveButton,
            string negativeButton,
            Action communicate,
            Action<bool> sentCallback);

        /// <summary>
        /// Shows the confirm dialog asynchronous.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="subtitle">The subtitle.</param>
        /// <param name="positiveButton">The accept button.</param>
        /// <param name="negativeButton">The deny button.</param>
        /// <param name="isInverted">Whether the dialog is accepted or denied in the reverse direction.</param>
        /// <returns>The awaitable task.</returns>
        Task<bool> ShowConfirmDialogAsync(
            string title,
            string subtitle,
            string positiveButton,
            string negativeButton,
            bool isInverted = false);

        /// <summary>
        /// Shows the technical issues dialog asynchronous.
        /// </summary>
        /// <param name="positiveAction"> Action to be performed on retry.</param>
        /// <returns> An awaitable task. </returns>
        Task ShowTechnicalIssuesDialogAsync(Action positiveAction = null);
    }
}
