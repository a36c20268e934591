/*
 * Handles sign-out confirmation, routes incoming paths to handlers, schedules a card preference
 * prompt and stores digital card data on the view model. ProcessUrlAsync strips slashes, compares
 * the path with three resource strings and hands it to the first matching handler.
 * RequestCardPreferenceAsync shares coverCancellation across calls, so a new call cancels any
 * earlier one still waiting. SetDigitalCardAsync writes card properties while holding saveLock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        private async Task ConfirmSignOutAsync()
        {
            // The confirmation text depends on whether the queue still has items; SetBusy is
            // passed through to ShowMessage.
            bool hasItems = await productSheetSource.Value.HasItemsInQueueAsync();
            await rebateSource.Value.ShowMessage(
                hasItems
                    ? AppResources.MenuSignoutFileDeletionMessage
                    : AppResources.MainMenuUpliftSignoutMessage,
                AppResources.MainMenuUpliftSignoutTitle,
                AppResources.MenuSignOut,
                AppResources.CancelButton,
                SetBusy);
        }

        public async Task<bool> ProcessUrlAsync(string path, IDictionary<string, string> parameters, bool refresh)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    return false;
                }

                // Trim removes only leading and trailing slashes, so "/a/b/" becomes "a/b".
                path = path.Contains('/') ? path.Trim('/') : path;

                // Checks run in order: the first and third need an exact match, the second only a
                // substring. A path equal to the first string is handled there even if it also
                // contains the second.
                if (path.Equals(ResourceStrings.GetString(12585), StringComparison.InvariantCultureIgnoreCase))
                {
                    return await IsItemAvailableAsync(path);
                }

                if (path.Contains(ResourceStrings.GetString(12602), StringComparison.InvariantCultureIgnoreCase))
                {
                    return await CanNavigateAsync(path);
                }

                if (path.Equals(ResourceStrings.GetString(12611), StringComparison.InvariantCultureIgnoreCase))
                {
                    return await TrackAsync(refresh, parameters);
                }

                return false;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers just see false.
                await loggingService.Value.LogHandledExceptionAsync(ex);
                return false;
            }
        }

        private async Task RequestCardPreferenceAsync()
        {
            // Cancelling the previous source stops an earlier call at its next cancellation check
            // or during its delay.
            coverCancellation?.Cancel();
            coverCancellation = new CancellationTokenSource();
            CancellationToken cancelToken = coverCancellation.Token;

            try
            {
                bool shouldRequest = await benefitsSource.Value.ShouldRequestCardPreferenceAsync();
                cancelToken.ThrowIfCancellationRequested();
                if (!shouldRequest)
                {
                    return;
                }

                // If cancelled during the wait, Task.Delay throws OperationCanceledException,
                // which the empty catch below absorbs.
                await Task.Delay(100, cancelToken);
                cancelToken.ThrowIfCancellationRequested();

                if (!await coverTiming.Value.IsReadyAsync())
                {
                    return;
                }

                await coverSettings.Value.InvokeOnMainThreadAsync(NavigateToSecondaryDestination);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task SetDigitalCardAsync(DigitalCard3 card)
        {
            // A null card or one without a MembershipId returns before the lock is taken.
            if (card == null || !card.MembershipId.HasValue)
            {
                return;
            }

            try
            {
                await saveLock.WaitAsync();

                // Number and suffixes are stored even when cover is missing or the feature is off;
                // only DigitalMembershipCard and IsPassAdded depend on both.
                DigitalCardNumber = card.CardNumber;
                DigitalCardMembersCovered = card.Suffixes;

                bool isFeatureOn = await benefitsSource.Value.IsDigitalCardFeatureOnAsync();
                if (coverTiming.Value.Membership?.Cover == null || !isFeatureOn)
                {
                    return;
                }

                DigitalMembershipCard = card;
                IsPassAdded = await benefitsSource.Value.IsDigitalCardInstalledAsync();
            }
            finally
            {
                // Runs on every exit, including the early return above.
                saveLock.Release();
            }
        }
    }
}
