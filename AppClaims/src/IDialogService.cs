using System;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Snack bar and message box contract, which IUserFeedbackService extends. In these overloads
    /// the Action parameter is named actionName, but it is the callback and not a name. In the
    /// first ShowError the string parameter named action sits beside it. Only the five-argument
    /// ShowMessage returns a bool, and its callback receives a bool. The other overloads return a
    /// plain Task, so the caller cannot tell from the result whether the action ran. ShowMessage
    /// always takes a separate accessibility message alongside the visible text.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows an error message snack bar with an optional action.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="action">The action.</param>
        /// <param name="actionTitle"> The title of the snack bar action. </param>
        /// <param name="actionName"> The name of the action. </param>
        /// <returns>An awaitable task.</returns>
        Task ShowError(string title, string action, string actionTitle, Action actionName);

        /// <summary>
        /// Shows an error message snack bar with an optional action.
        /// </summary>
        /// <param name="exception"> The exception. </param>
        /// <param name="title">The title.</param>
        /// <param name="actionTitle"> The title of the snack bar action. </param>
        /// <param name="actionName"> The name of the action. </param>
        /// <returns>An awaitable task.</returns>
        Task ShowError(
            Exception exception,
            string title,
            string actionTitle,
            Action actionName);

        /// <summary>
        /// Shows the message snack bar message with no action.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="accessibilityMessage">The message to use for voice over etc.</param>
        /// <returns> An awaitable task. </returns>
        Task ShowMessage(string message, string accessibilityMessage);

        /// <summary>
        /// Shows the message snack bar message with an optional action.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="accessibilityMessage">The message to use for voice over etc.</param>
        /// <param name="actionTitle"> The title of the snack bar action. </param>
        /// <param name="actionName"> The name of the action. </param>
        /// <returns> An awaitable task. </returns>
        Task ShowMessage(
            string message,
            string accessibilityMessage,
            string actionTitle,
            Action actionName);

        /// <summary>
        /// Shows the snack bar message with an optional action.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="accessibilityMessage">The message to use for voice over etc.</param>
        /// <param name="title"> The title of the action to be shown. </param>
        /// <param name="actionTitle"> The title of the positive action. </param>
        /// <param name="actionName">The callback for the action.</param>
        /// <returns> A Awaitable task returning whether to perform the action. </returns>
        Task<bool> ShowMessage(
            string message,
            string accessibilityMessage,
            string title,
            string actionTitle,
            Action<bool> actionName);

        /// <summary>
        /// Shows a modal message box.
        /// </summary>
        /// <param name="title">Title of dialog.</param>
        /// <param name="message">Message for dialog.</param>
        /// <returns>An awaitable task.</returns>
        Task ShowMessageBox(string title, string message);
    }
}
