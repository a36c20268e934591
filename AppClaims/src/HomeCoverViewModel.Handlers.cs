/*
 * Handlers for HomeCoverViewModel that turn messages and user actions into calls to async methods
 * on the same class. Membership-change messages are acted on only when their membership id matches
 * the current cover's, and refresh requests only when flagged as member requests. Digital card
 * setup checks the feature flag, lock state, NFC and install state in turn before calling
 * ExecuteAsync. Product sheet downloads pass through loadLock one at a time, and their failures
 * are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        /// <summary>
        /// Being async void, nothing can await this handler or catch what ResetCoverState throws.
        /// </summary>
        private async void ReloadCover()
        {
            await ResetCoverState();
        }

        private async void HandleMembershipChangedMessage(MembershipChangedMessage2 message)
        {
            var membershipId = message.Inner?.MembershipId;

            // A message with a null Inner gives a null id, so HasValue fails and the selection is
            // skipped.
            if (membershipId.HasValue && membershipId == coverTiming.Value.MembershipId)
            {
                await HandleSelectionAsync(message.Inner);
            }
        }

        private async void HandleRefreshRequestedMessage(RefreshRequestedMessage message)
        {
            if (message.IsMember)
            {
                await RefreshAsync();
            }
        }

        private async Task InitializeChat()
        {
            // Analytics are logged only when the chat service reports that it launched.
            bool chatLaunched = await digitalCardService.Value.InitialiseAndLaunchChatAsync(null);

            if (chatLaunched)
            {
                LogEvent(AnalyticsEvents.OnLivechatStateRefresh, Array.Empty<KeyValuePair<string, string>>());
            }
        }

        private async void HandleCloseRequested()
        {
            await CloseAsync();
        }

        public async Task InitialiseDigitalCard()
        {
            var isFeatureOn = await benefitsSource.Value.IsDigitalCardFeatureOnAsync();
            var isLocked = await coverStatusSource.Value.IsLockedAsync();

            if (isFeatureOn && !isLocked)
            {
                // The install state is queried only once the feature is on, the cover is unlocked
                // and NFC is available.
                if (policyDataSource.Value.IsNfcAvailable)
                {
                    var isDigitalCardInstalled = await benefitsSource.Value.IsDigitalCardInstalledAsync();

                    this.IsPassAdded = isDigitalCardInstalled;
                    // A card that is not installed leads to ExecuteAsync(true).
                    if (!this.IsPassAdded)
                    {
                        await ExecuteAsync(true);
                    }
                }
            }
        }

        private async Task FetchDigitalCardProductSheet(SortOrder2 request)
        {
            try
            {
                // Try to obtain the lock
                await loadLock.WaitAsync();

                var productSheetPdfUri = coverTiming.Value.GetProductSheetPdfUri(request);

                // Trim drops the leading space when PackageName is null, so the title is just the
                // suffix.
                var productSheetTitle = $"{coverTiming.Value.Membership?.Cover?.PackageName} {AppResources.ProductSheetTextSuffix}".Trim();

                await coverDetails.Value.DownloadAndViewPdfAsync(productSheetPdfUri, AppResources.GenericDownloadFailMessage, title: productSheetTitle);

                LogEvent(AnalyticsEvents.OnProductSheetStateRefresh, new[] { new KeyValuePair<string, string>(AnalyticsEvents.OnProductSheetStateRefreshTitle, productSheetTitle) });
                productSheetTitle = null;
            }
            catch (Exception ex)
            {
                // Failures in building the URI, downloading or logging analytics end here and are
                // not rethrown.
                await loggingService.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                // Release the lock
                loadLock.Release();
            }
        }

        private async void HandleSaveStateRequested()
        {
            await SaveStateAsync2();
        }
    }
}
