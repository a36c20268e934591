/*
 * Handles three home-screen tasks: starting the chat SDK, deciding whether the domestic GP pilot
 * prompt is due, and logging out, either after telling the user their cover has not started or
 * while holding a lock. The cohort check runs a chain of async lookups: cohort membership, then
 * current policy, then a stored flag for that policy, then the time the prompt was last shown. It
 * returns false as soon as any step fails. It shares the refreshCancellation field, so starting a
 * new check cancels an older one still running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        /// <summary>
        /// Initializes the chat SDK and checks the unread messages count.
        /// </summary>
        /// <returns>A task that completes once the chat SDK has been initialized.</returns>
        public async Task InitializeChatSdkAsync()
        {
            try
            {
                await this.digitalCardService.Value.InitialiseChatSdkAsync();
                // Waits briefly after initialisation before the unread count is checked.
                await Task.Delay(100);
                this.digitalCardService.Value.CheckUnreadMessagesCount();
            }
            catch (Exception ex)
            {
                // Any failure in either step is logged and not rethrown, so callers always get a
                // completed task.
                await this.loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }
        }

        private async Task<bool> IsInDomesticGpPilotCohortAsync()
        {
            if (!await this.CheckHomeScreenAsync())
            {
                return false;
            }

            // Cancelling the previous source makes an older call that is still running hit
            // ThrowIfCancellationRequested, end in the empty catch, and return false.
            this.refreshCancellation?.Cancel();
            this.refreshCancellation = new CancellationTokenSource();
            var token = this.refreshCancellation.Token;

            try
            {
                var isInCohort = await this.coverTiming.Value.IsInDomesticGpPilotCohortAsync();
                token.ThrowIfCancellationRequested();
                if (!isInCohort)
                {
                    return false;
                }

                var policy = await this.hospitalCatalog.Value.GetCurrentPolicyAsync(token);
                token.ThrowIfCancellationRequested();
                if (policy == null)
                {
                    return false;
                }

                // The eligibility flag is stored per policy, and a missing value counts as false.
                var isDomesticGPPilotEligible = await ((IDataStore)this.appLifetimeKeystore.Value).GetBoolAsync(ResourceStrings.GetString(13987), policy);
                token.ThrowIfCancellationRequested();
                if (!isDomesticGPPilotEligible.GetValueOrDefault())
                {
                    return false;
                }

                await Task.Delay(100, token);
                token.ThrowIfCancellationRequested();

                var lastShownDate = await ((IDataStore)this.secureKeyStore.Value).GetDateTimeAsync(ResourceStrings.GetString(14028), policy);
                // Returns true when the prompt has never been shown for this policy, or when
                // pollInterval has passed since it was last shown. For example, with a one-hour
                // interval, a time stored at 10:00 UTC gives true from just after 11:00 UTC.
                if (!lastShownDate.HasValue || lastShownDate.Value.Add(pollInterval) < DateTime.UtcNow)
                {
                    return true;
                }
            }
            catch (OperationCanceledException)
            {
            }

            return false;
        }

        /// <summary>
        /// Notifies user that cover has not started and logs the user out.
        /// </summary>
        public async Task NotifyAndLogOutForCoverNotStarted()
        {
            var membership = this.coverTiming.Value.Membership;
            if (membership == null || this.IsCoverCommenced)
            {
                return;
            }

            DateTime? coverCommenced = null;
            var shouldNotify = false;

            // The message and forced logout happen only while this stored flag is unset.
            var hasSeenDialog = await ((IDataStore)this.secureKeyStore.Value).GetBoolAsync(ResourceStrings.GetString(14077));
            if (!hasSeenDialog.GetValueOrDefault(false))
            {
                coverCommenced = membership.Cover?.StartDate;
                // Notifies only when notifications are allowed and the start date is known and
                // still in the future, compared against local time.
                shouldNotify = this.premiumSource.Value.CanNotify && coverCommenced.HasValue && coverCommenced.Value > DateTime.Now;
            }

            if (!shouldNotify)
            {
                return;
            }

            var message = string.Format(AppResources.CoverNotCommencedMessage, this.paymentHistorySource.Value.FormatDate(coverCommenced.Value, DateFormat2.Default));
            // The flag is saved before the message is shown, so the dialog is not repeated even if
            // showing it or logging out fails.
            await ((IDataStore)this.secureKeyStore.Value).SaveBoolAsync(ResourceStrings.GetString(14077), true);
            await this.rebateSource.Value.ShowMessage(
                message,
                AppResources.CoverNotCommencedTitle,
                AppResources.OkButton,
                null);

            // Logout runs on the main thread once the message call completes, and it does not take
            // the lock used by LogOutAsync.
            await this.coverSettings.Value.InvokeOnMainThreadAsync(() => this.urlRouter.Value.LogoutAsync());
        }

        private async Task LogOutAsync()
        {
            // Logouts that go through this method are serialised by the defaultCoverDefaults lock.
            using (await defaultCoverDefaults.LockAsync())
            {
                await this.urlRouter.Value.LogoutAsync();
            }
        }
    }
}
