using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Defines the <see cref="HomeCoverViewModel" />.
    /// </summary>
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        /// <summary>
        /// Opens the cover period page for the current policy unless it was already shown recently.
        /// </summary>
        /// <param name="forceRefresh">The forceRefresh<see cref="bool"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        private async Task LoadCoverPeriodAsync(bool forceRefresh)
        {
            if (policyDataSource.Value.Platform != Platform.IOS)
            {
                return;
            }

            // Cancelling the previous token stops an earlier call that is still waiting, so only
            // the latest call can navigate.
            activationCancellation?.Cancel();
            activationCancellation = new CancellationTokenSource();
            var token = activationCancellation.Token;

            try
            {
                Policy2 coverType = await hospitalCatalog.Value.GetCurrentPolicyAsync(token);
                // The store call may finish after a newer call has cancelled this one, so each
                // await is followed by a check before its result is used.
                token.ThrowIfCancellationRequested();
                if (coverType == null)
                {
                    return;
                }

                bool? alreadyShown = await ((IDataStore)secureKeyStore.Value).GetBoolAsync(ResourceStrings.GetString(12663), coverType);
                token.ThrowIfCancellationRequested();
                if (alreadyShown.GetValueOrDefault() && !forceRefresh)
                {
                    return;
                }

                DateTime? lastShown = await ((IDataStore)secureKeyStore.Value).GetDateTimeAsync(ResourceStrings.GetString(12699), coverType);
                token.ThrowIfCancellationRequested();
                // The page is skipped while lastShown plus retryInterval is today or later; with a
                // 7-day interval, a date of the 1st suppresses it through the 8th. forceRefresh
                // bypasses both this check and the alreadyShown flag.
                if (lastShown.HasValue && lastShown.Value.Add(retryInterval) >= DateTime.Today && !forceRefresh)
                {
                    return;
                }

                // The short delay gives a newer call a chance to cancel this one before
                // navigating. Cancellation ends up in the empty catch, so nothing is shown.
                await Task.Delay(100, token);
                token.ThrowIfCancellationRequested();
                ((NavigationService)lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(12749));
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Checks the digital card feature and whether the card is installed, then continues accordingly.
        /// </summary>
        /// <returns>The <see cref="Task"/>.</returns>
        private async Task CheckDigitalCardAsync()
        {
            bool featureOn = await benefitsSource.Value.IsDigitalCardFeatureOnAsync();
            bool locked = await coverStatusSource.Value.IsLockedAsync();
            // The non-short-circuit | means both awaits have already run, and either result alone
            // stops the flow.
            if (!featureOn | locked)
            {
                return;
            }

            if (!policyDataSource.Value.IsNfcAvailable)
            {
                return;
            }

            bool installed = await benefitsSource.Value.IsDigitalCardInstalledAsync();
            // IsPassAdded is set before branching, so both paths see the current install state.
            IsPassAdded = installed;
            if (installed)
            {
                await RetryAsync();
            }
            else
            {
                await ExecuteAsync(false);
            }
        }

        /// <summary>
        /// Navigates to the primary destination when allowed, otherwise closes and resumes.
        /// </summary>
        /// <returns>The <see cref="Task"/>.</returns>
        private async Task PassSetupAsync()
        {
            if (await CanNavigateAsync())
            {
                await coverSettings.Value.InvokeOnMainThreadAsync(new Action(NavigateToPrimaryDestination));
                return;
            }

            // This runs only when navigation is not allowed, and the flow is closed before it
            // resumes.
            await CloseAsync().ConfigureAwait(false);
            await ResumeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Checks whether the stored date for the given item is present and, for one item, recent.
        /// </summary>
        /// <param name="membership">The membership<see cref="HomeScreenItem"/>.</param>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        private async Task<bool> CheckRecentDateAsync(HomeScreenItem membership)
        {
            if (membership == null || !membership.Id.HasValue)
            {
                return false;
            }

            DateTime? storedDate = await ((IDataStore)secureKeyStore.Value).GetDateTimeAsync(ResourceStrings.GetString(12999) + membership.Id.Value.ToString());

            // Only the item whose Id matches this fixed Guid is checked for age; every other item
            // counts as recent whenever any date is stored.
            if (membership.Id != new Guid())
            {
                return storedDate.HasValue;
            }

            // A missing date becomes DateTime.MinValue, so the difference is very large and the
            // result is false. With a 10-minute cacheDuration, a date stored 4 minutes ago passes
            // and one stored 11 minutes ago does not.
            return DateTime.UtcNow - storedDate.GetValueOrDefault(DateTime.MinValue) <= cacheDuration;
        }

        /// <summary>
        /// Refreshes the card data, cancelling any refresh still running.
        /// </summary>
        /// <returns>The <see cref="Task"/>.</returns>
        private async Task RefreshCardAsync()
        {
            // Cancelling the previous token means a newer refresh stops an older one, and the
            // older one's cancellation is swallowed below.
            loadCancellation?.Cancel();
            loadCancellation = new CancellationTokenSource();

            try
            {
                await benefitsSource.Value.RefreshAsync(loadCancellation.Token);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
