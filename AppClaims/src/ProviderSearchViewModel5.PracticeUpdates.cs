/*
 * Runs a debounced suburb search from the search term, records a one-time landing event, and opens
 * a configured web page. Each search call cancels the previous token source, shows progress, waits
 * 200 ms and then queries the boundary service. Results are copied on the main thread only if that
 * call's token is still live. The web page URI is loaded once under filterLock and kept in mapUri.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    public sealed partial class ProviderSearchViewModel5 : NetworkAwareViewModel, IMessageHandler<PostcodeSuburb>
    {
        private async Task DebounceSearchAsync()
        {
            // Cancelling the previous source makes an older pending search stop at its next
            // cancellation check, so only the newest term's results are copied.
            this.suburbCancellation?.Cancel();

            // Terms that are empty or whitespace after trimming start no search and show no
            // progress.
            if (!string.IsNullOrEmpty(this.SearchTerm?.Trim()))
            {
                await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() => this.ProgressBarViewVisibility(true));
                this.suburbCancellation = new CancellationTokenSource();
                // The delay does not take the token, so a superseded call still resumes here but
                // exits at the first cancellation check.
                await Task.Delay(200);
                await this.NotifyPracticesAsync(this.suburbCancellation.Token);
            }
        }

        private async Task NotifyPracticesAsync(CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(this.SearchTerm))
            {
                return;
            }

            await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() => this.ProgressBarViewVisibility(true));
            try
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    string[] suburbName = StringExtensions2.SplitAndTrimPunctuation(this.SearchTerm).ToArray();

                    // Fragments that are blank after trimming are skipped, both when picking the
                    // first term and when building the joined term.
                    var firstString = suburbName.FirstOrDefault(x => x.Trim().Length > 0);
                    var combineString = string.Join(ResourceStrings.GetString(50613), suburbName.Where(x => x.Trim().Length > 0));
                    var searchResults = await this.boundaryService.Value.SearchForSuburbAsync(firstString, combineString, cancellationToken);
                    // This is checked again after the service returns so that a search superseded
                    // meanwhile does not overwrite newer results.
                    cancellationToken.ThrowIfCancellationRequested();
                    await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() => this.CopyResults(searchResults));
                }
                catch (OperationCanceledException)
                {
                    /* Cancel the task if a new instance is created */
                }
                catch (Exception exception)
                {
                    /* Handle expection encountered while searching location*/
                    var dialogService = (IDialogService)this.practiceRepository.Value;
                    await dialogService.ShowMessage(AppResources.SomethingWentWrongDescription, AppResources.SomethingWentWrongTitle, AppResources.OkButton, null);
                    this.LogException(exception);
                }
            }
            finally
            {
                // The bar is hidden whether the search succeeded, was cancelled or failed.
                await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() => this.ProgressBarViewVisibility(false));
            }
        }

        private async Task LoadPreferenceAsync(bool isNearbyFirstRun)
        {
            if (await this.RequiresAdditionalFilterAsync())
            {
                return;
            }

            if (!isNearbyFirstRun)
            {
                // A missing flag counts as false, so the event is still logged on a first run.
                var firstLaunch = await ((IDataStore)this.secureStore.Value).GetBoolAsync(ResourceStrings.GetString(50788));
                if (firstLaunch.GetValueOrDefault(false))
                {
                    return;
                }
            }

            // Outside Australia, nothing is logged below zoom level 8; otherwise the event is
            // logged and the flag saved so later non-first runs return early.
            if (!this.IsLocatedInAustralia && this.ZoomLevel < 8f)
            {
                return;
            }

            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.LandingScreenNotLocationAccess, null, false, false, null);
            await ((IDataStore)this.secureStore.Value).SaveBoolAsync(ResourceStrings.GetString(50788), true);
        }

        private async Task OpenWebPageAsync()
        {
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ProviderWebPageClick, null, false, false, null);
            try
            {
                // The lock serialises the lazy fetch so that concurrent taps load mapUri only
                // once.
                await this.filterLock.WaitAsync();
                if (this.mapUri == null)
                {
                    this.mapUri = await this.practiceCache.Value.GetUriAsync(ConfigurationKeys.BravavelMFPWebPageUrl);
                }

                // If no URI is configured, nothing is shown.
                if (this.mapUri != null)
                {
                    this.providerDirectory.Value.ShowWebPage(this.mapUri, false);
                }
            }
            finally
            {
                this.filterLock.Release();
            }
        }
    }
}
