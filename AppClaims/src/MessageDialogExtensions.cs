namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Lazy message service extensions.
    /// </summary>
    internal static class MessageDialogExtensions
    {
        /// <summary>
        /// Shows the something went wrong message, or the no connection message when offline.
        /// </summary>
        /// <param name="service">Message service.</param>
        /// <param name="isOffline">Whether the device is offline.</param>
        /// <returns>Task of something.</returns>
        public static async Task ShowSomethingWentWrongAsync(this Lazy<IExtendedDialogService> service, bool isOffline)
        {
            await service.ShowMessageAsync(
                isOffline,
                AppResources.SomethingWentWrongTitle,
                AppResources.SomethingWentWrongDescription);
        }

        /// <summary>
        /// Get Show message.
        /// </summary>
        /// <param name="service">Message service.</param>
        /// <param name="isOffline">Whether the device is offline.</param>
        /// <param name="title">Message serivce title string.</param>
        /// <param name="description">Message service description string.</param>
        /// <returns>Returns a task.</returns>
        public static async Task ShowMessageAsync(this Lazy<IExtendedDialogService> service, bool isOffline, string title, string description)
        {
            // When offline, both the title and the description are replaced by the no-connection
            // text, and the passed ones are ignored.
            var desc = isOffline ? AppResources.ConnectToNetwork : description;
            var titleMsg = isOffline ? AppResources.NoInternetConnection : title;
            // The lazy service is created on first use here, not when the extension is called.
            await service.Value.ShowMessage(desc, titleMsg);
        }
    }
}
