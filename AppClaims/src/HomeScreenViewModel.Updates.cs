/*
 * Handles home screen follow-up work: handlers that reload data when a document, cover or policy
 * changes, a digital card check that refreshes only when every condition allows it, and a product
 * sheet PDF download guarded by the shared detailsLock. The handlers are async void, so callers
 * don't wait for the reload to finish.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        private async Task WaitForSyncAsync()
        {
            // When the feature is on, the user is sent on and the event is logged; otherwise a
            // technical issues dialog is shown.
            if (await ProviderServiceLazy.Value.IsFeatureOnAsync())
            {
                ClaimsServiceLazy.Value.NavigateTo(StringTable3.Get(42986));
                LogAnalyticsEvent(StringTable.Text365);
            }
            else
            {
                await SettingsServiceLazy.Value.ShowTechnicalIssuesDialogAsync(null);
            }
        }

        private async void OnDocumentChanged(object recipient, NoticeWrapper message)
        {
            await InitializeAsync2();
        }

        private async void ReloadAsync(bool isPremiumService)
        {
            await LoadDetailsAsync(isPremiumService);
        }

        private async void OnCoverUpdated(object recipient, AlertWrapper message)
        {
            await LoadPremiumAsync();
        }

        private async Task PrintCardAsync()
        {
            var featureOn = await BannerServiceLazy.Value.IsDigitalCardFeatureOnAsync();
            var isLocked = await CentreServiceLazy.Value.IsLockedAsync();
            // Each check exits early, so the refresh runs only with the feature on, no lock, NFC
            // present and no pass installed.
            if (!featureOn || isLocked)
            {
                return;
            }
            if (!DetailsServiceLazy.Value.IsNfcAvailable)
            {
                return;
            }
            // IsPassAdded is stored before the test, so the property stays current even when the
            // method returns here.
            IsPassAdded = await BannerServiceLazy.Value.IsDigitalCardInstalledAsync();
            if (IsPassAdded)
            {
                return;
            }
            await RefreshAsync(true);
        }

        private async Task ProcessRequestAsync(SortOrder2 request)
        {
            try
            {
                await detailsLock.WaitAsync();
                var productSheetUri = CoverStartLazy.Value.GetProductSheetPdfUri(request);
                var membership = CoverStartLazy.Value.Membership;
                // A null membership or cover leaves only the suffix; Trim drops the surrounding
                // whitespace.
                var downloadTitle = $"{membership?.Cover?.PackageName}{StringTable3.Get(42673)}".Trim();
                await ProfileServiceLazy.Value.DownloadAndViewPdfAsync(productSheetUri, AppResources.GenericDownloadFailMessage, null, downloadTitle);
                LogAnalyticsEvent(StringTable.Text072, new KeyValuePair<string, string>(StringTable.Text075, downloadTitle));
            }
            catch (Exception ex)
            {
                // Failures are logged, not rethrown, and the finally block still releases
                // detailsLock.
                await ExtrasServiceLazy.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                detailsLock.Release();
            }
        }

        private async void OnPolicyChanged()
        {
            await SyncPreferencesAsync();
        }
    }
}
