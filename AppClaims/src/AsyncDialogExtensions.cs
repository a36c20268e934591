namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Extensions methods for showing error dialogs.
    /// </summary>
    internal static class AsyncDialogExtensions
    {
        /// <summary>
        /// Show dialog for technical errors.
        /// </summary>
        /// <param name="serviceCall">Service call.</param>
        /// <param name="isNoInternetConnection">Indicate if there is no internet connection.</param>
        /// <returns>Task.</returns>
        public static async Task ShowGenericErrorAsync(this Lazy<IUserFeedbackService> serviceCall, bool isNoInternetConnection)
        {
            var title = AppResources.GenericErrorDialogTitle;
            var message = AppResources.GenericErrorDialogMessage;
            await serviceCall.ShowErrorDialogAsync(isNoInternetConnection, title, message);
        }

        /// <summary>
        /// Show dialog for errors.
        /// </summary>
        /// <param name="serviceCall">Service call.</param>
        /// <param name="isNoInternetConnection">Indicate if there is no internet connection.</param>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <returns>Task.</returns>
        public static async Task ShowErrorDialogAsync(this Lazy<IUserFeedbackService> serviceCall, bool isNoInternetConnection, string title, string message)
        {
            // The title and message passed in are always overwritten; only isNoInternetConnection
            // chooses the text shown.
            title = isNoInternetConnection ? AppResources.NoInternetConnection : AppResources.GenericErrorDialogTitle;
            message = isNoInternetConnection ? AppResources.ConnectToNetwork : AppResources.GenericErrorDialogMessage;
            // The feedback service behind the Lazy must also implement IDialogService, or this
            // cast throws InvalidCastException.
            await serviceCall.Value.ShowMessage(message, title);
        }
    }
}
