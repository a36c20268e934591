/*
 * Schedules a delayed cover-started notification, and starts or stops location listening on the
 * member profile. Start and stop both take initLock, so they run one at a time and cannot overlap.
 */
using Bravavel.Mobile.MyBravavel.Core.Resources;
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        /// <summary>
        /// Cancels notification and sets notification after a minute
        /// </summary>
        public async Task ScheduleCoverStartedNotificationAsync(DateTime coverEndTime)
        {
            // An end time at or before now schedules nothing. For example, an end of 14:00 checked
            // at 13:30 sends at 14:01.
            if (coverEndTime > DateTime.Now)
            {
                var dateToSend = coverEndTime.AddMinutes(1);
                // The pending notification with the same id is cancelled before the new one is
                // published.
                await premiumSource.Value.CancelNotificationAsync(new[] { 10177 });
                await premiumSource.Value.PublishDelayedNotificationAsync(10177, dateToSend, AppResources.NotifyCoverHasStartedTitle, AppResources.NotifyCoverHasStartedText);
            }
        }

        /// <summary>
        /// Starts listening for the user's location.
        /// </summary>
        public async Task StartLocationAsync()
        {
            // The lock is held until the view model is ready, so a stop waits for a start in
            // progress.
            await initLock.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                await memberProfile.Value.StartListeningForLocationAsync().ConfigureAwait(continueOnCapturedContext: false);
                // Saving and refreshing run at the same time, and both begin after listening has
                // started.
                await Task.WhenAll(SaveStateAsync(), RefreshAsync2()).ConfigureAwait(continueOnCapturedContext: false);
                await WaitForReadyAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
            finally
            {
                // Releasing in finally keeps a failed step from blocking later start or stop
                // calls.
                initLock.Release();
            }
        }

        /// <summary>
        /// Dealloc Location.
        ///
        /// For the Location subscriber to release the location service
        /// </summary>
        public async Task StopLocationAsync()
        {
            await initLock.WaitAsync();
            try
            {
                await memberProfile.Value.StopListeningForLocationAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
            finally
            {
                // Released even when stopping throws.
                initLock.Release();
            }
        }
    }
}
