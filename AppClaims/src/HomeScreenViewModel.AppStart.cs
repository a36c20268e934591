/*
 * Loads the home screen's account data: arrears balance, claim statistics, nearest centre, banner
 * refresh and a cover-start notification. InitializeAsync syncs first, then holds coverLock while
 * it loads cover expiry and claim statistics in parallel, starts location listening, checks
 * eligibility and refreshes the banner. If fetching arrears fails, the exception is logged and the
 * balance text is left empty instead of being rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        private async Task LoadRebatesAsync()
        {
            // Starting at null means a failed fetch leaves HasArrearsDetails false.
            AccountBalance arrearsDetails = null;

            try
            {
                arrearsDetails = await this.OshcServiceLazy.Value.GetArrearsDetailsAsync(null);
            }
            catch (Exception exception)
            {
                await ExtrasServiceLazy.Value.LogHandledExceptionAsync(exception);
                this.LogProviderSelected(exception.Message);
            }

            this.HasArrearsDetails = arrearsDetails != null;
            decimal? nullable = arrearsDetails?.OutstandingAmountToday;
            // The text is empty when there is no arrears record or no outstanding amount;
            // otherwise the amount is formatted in dollar units.
            this.OutstandingBalanceText = nullable.HasValue ? DecimalExtensions.ToClaimUnitText(nullable.GetValueOrDefault(), Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UnitType.Dollar) : string.Empty;
        }

        private async Task ApplyCoverAsync()
        {
            // Cancelling the previous token before replacing it lets only the latest refresh
            // finish, and the cancelled one's exception is swallowed below.
            if (paymentCancellation != null)
            {
                this.paymentCancellation.Cancel();
            }

            this.paymentCancellation = new CancellationTokenSource();

            try
            {
                await this.BannerServiceLazy.Value.RefreshAsync(this.paymentCancellation.Token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task LoadAgeDiscountAsync()
        {
            DateTime utcNow = DateTime.UtcNow;
            ClaimSnapshot claimTrackerStatistics = await CardServiceLazy.Value.GetStatisticsAsync();
            ClaimSnapshot claimSnapshot = claimTrackerStatistics;

            if (claimSnapshot != null)
            {
                LastExtrasClaimValue = claimSnapshot.LastExtraClaimValue;
                PendingClaimsCount = claimSnapshot.PendingClaimsCount;
            }

            await this.LoadPremiumAsync();
            Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre.BravavelCentre lastFoundNearestCentre = ExtrasCoverLazy.Value.LastFoundNearestCentre;

            // A centre that is already set is kept, so the cached last-found centre is used only
            // as a fallback.
            if (this.NearestBravavelCentre == null && lastFoundNearestCentre != null)
            {
                NearestBravavelCentre = lastFoundNearestCentre;
            }

            _ = DateTime.UtcNow - utcNow;
        }

        private async Task PersistAsync()
        {
            await this.ProviderServiceLazy.Value.CheckPendingMessagesAsync();
        }

        private async Task LoadPaidToDateAsync(DateTime coverStartDate)
        {
            // Nothing is scheduled once cover has started. For example, a start of 09:00 tomorrow
            // schedules the notification for 09:01.
            if (!(coverStartDate > DateTime.Now))
            {
                return;
            }

            DateTime nextSchedule = coverStartDate.AddMinutes(1.0);

            // Cancelling id 10177 first means repeated calls leave at most one pending
            // notification with that id.
            await this.NavigationServiceLazy.Value.CancelNotificationAsync(new[] { 10177 });
            await this.NavigationServiceLazy.Value.PublishDelayedNotificationAsync(10177, nextSchedule, AppResources.NotifyCoverHasStartedTitle, AppResources.NotifyCoverHasStartedText);
        }

        public async Task InitializeAsync()
        {
            await this.SyncAsync();
            // The semaphore keeps concurrent initialisations from overlapping. SyncAsync runs
            // before the lock is taken.
            await this.coverLock.WaitAsync().ConfigureAwait(false);

            try
            {
                await Task.WhenAll(this.LoadCoverExpiryAsync(), this.LoadAgeDiscountAsync()).ConfigureAwait(false);

                await this.HospitalServiceLazy.Value.StartListeningForLocationAsync().ConfigureAwait(false);

                await this.CheckEligibilityAsync().ConfigureAwait(false);
                await this.ApplyCoverAsync().ConfigureAwait(false);
            }
            finally
            {
                // Releasing the lock in finally means a failing step can't block later
                // initialisations forever.
                this.coverLock.Release();
            }
        }
    }
}
