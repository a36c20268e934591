#region using directives

using System;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Messaging;

#endregion

namespace App.Claims
{
    /// <summary>
    /// Base view model that reacts to network connection changes
    /// </summary>
    public abstract class ConnectivityViewModel : ViewModelBase
    {
        /// <summary>
        /// Minimum gap between offline messages; repeated offline events inside three minutes show
        /// nothing.
        /// </summary>
        private static readonly TimeSpan NoNetworkConnectionToastOnShowIntervals = TimeSpan.FromMinutes(3);
        /// <summary>
        /// Static, so the throttle is shared by every connectivity view model, not kept per
        /// instance. MinValue means no message shown yet.
        /// </summary>
        private static DateTime noNetworkConnectionToastShownOn = DateTime.MinValue;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IMessenger> messenger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectivityViewModel"/> class.
        /// </summary>
        /// <param name="userFeedbackService">User feedback service</param>
        /// <param name="messenger">Messenger</param>
        protected ConnectivityViewModel(Lazy<IUserFeedbackService> userFeedbackService, Lazy<IMessenger> messenger)
        {
            this.userFeedbackService = userFeedbackService;
            this.messenger = messenger;
            this.messenger.Value.Register<BoolWrapper>(this, this.HandleOnNetworkConnectionChanged);
        }

        /// <summary>
        /// Releasing the IMessenger instance and Ensure that any resources have been cleaned up in <see cref="ViewModelBase" /> to prevent memory leak when dispose is called.
        /// </summary>
        /// <param name="disposing">True if managed objects should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // Unregisters before base cleanup so the messenger no longer delivers connection
            // changes to a disposed instance.
            this.messenger.Value.Unregister<BoolWrapper>(this);
            base.Dispose(disposing);
        }

        private void HandleOnNetworkConnectionChanged(object recipient, BoolWrapper message)
        {
            if (!message.IsEnabled)
            {
                ShowNoNetworkToast();
                return;
            }

            // Resetting to MinValue lets the next disconnect show the message at once instead of
            // waiting out the interval.
            noNetworkConnectionToastShownOn = DateTime.MinValue;
            this.userFeedbackService.Value.DismissSnackBar(AppResources.NetworkNotAvailableMsg);
        }

        private void ShowNoNetworkToast()
        {
            // UTC avoids local clock shifts skewing the interval. With MinValue the difference is
            // huge, so the first call always shows.
            if ((DateTime.UtcNow - noNetworkConnectionToastShownOn) < NoNetworkConnectionToastOnShowIntervals)
            {
                return;
            }

            noNetworkConnectionToastShownOn = DateTime.UtcNow;

            // Show No network Snackbar
            this.userFeedbackService.Value.ShowSnackBar(AppResources.NetworkNotAvailableMsg, SnackBarStyle.Error, null, null, true);
        }
    }
}
