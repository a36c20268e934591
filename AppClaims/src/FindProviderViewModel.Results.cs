/*
 * Runs the suburb search and merges nearby practices. DisplayNewSearchResultsAsync cancels any
 * running filter, notifies listeners, waits 200 ms and then calls RefreshFiltersAsync.
 * RefreshFiltersAsync clears results, queries suburbs for the split search term and copies the
 * results on the main thread, resetting at the end. LoadNearbyPracticesAsync uses filterGate to
 * serialise updates to practicesById and raises suburbChanged with only the newly added practices.
 * ChangeLocateMeViewState shows an offer snackbar and saves a flag that suppresses it later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.GarvaRel.Core.Common;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public sealed partial class FindProviderViewModel : ConnectivityViewModel, ISearchableResults<SuburbInfo>
    {
        async Task LoadNearbyPracticesAsync(CancellationToken cancelToken, IEnumerable<Practice> practices)
        {
            // Release runs in finally only when WaitAsync succeeded, so a cancelled wait never
            // releases a slot it did not take.
            var gateEntered = false;
            try
            {
                await filterGate.WaitAsync(cancelToken);
                gateEntered = true;

                cancelToken.ThrowIfCancellationRequested();

                var newPractices = new List<Practice>();
                foreach (var practice in practices)
                {
                    cancelToken.ThrowIfCancellationRequested();

                    // Each added practice joins the stored values before the next one is checked,
                    // so duplicates within the input are added once.
                    if (!practicesById.Values.Distinct().Contains(practice))
                    {
                        newPractices.Add(practice);
                        practicesById.Add(practice.PracticeId, practice);
                    }
                }

                // Only the practices new to this call are filtered and raised, so listeners
                // receive increments rather than the whole set.
                var providersToDisplay = FilterPractices(newPractices, ProviderFilter);
                suburbChanged.Raise(this, new PracticeSelectedArgs(providersToDisplay));
                cancelToken.ThrowIfCancellationRequested();
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                if (gateEntered)
                {
                    filterGate.Release();
                }
            }
        }

        async Task DisplayNewSearchResultsAsync()
        {
            // The previous token is cancelled before the blank-term return, so clearing the term
            // also stops an older search.
            filterCts?.Cancel();

            if (string.IsNullOrWhiteSpace(SearchTerm))
            {
                return;
            }

            await lazyMainThread.Value.InvokeOnMainThreadAsync(RaiseSuburbChanged);

            filterCts = new CancellationTokenSource();
            // The delay debounces typing: a later call cancels this token during the wait, and
            // RefreshFiltersAsync then clears results and stops at its first cancellation check.
            await Task.Delay(200);
            await RefreshFiltersAsync(filterCts.Token);
        }

        async Task RefreshFiltersAsync(CancellationToken cancelToken)
        {
            if (string.IsNullOrEmpty(SearchTerm))
            {
                return;
            }

            await lazyMainThread.Value.InvokeOnMainThreadAsync(ClearResults);

            try
            {
                cancelToken.ThrowIfCancellationRequested();

                var searchTerms = StringExtensions.SplitOnPunctuation(SearchTerm).ToArray();
                // Blank pieces are dropped. For example, pieces "2000", "", "2010" and "2011" give
                // "2000" here and "2010 2011" as otherPostcodes.
                var lastSearchedTerm = searchTerms.FirstOrDefault(term => !string.IsNullOrWhiteSpace(term));
                var otherPostcodes = string.Join(Constants.Symbols.SpaceChar.ToString(),
                    searchTerms.Where(term => !string.IsNullOrWhiteSpace(term)).Skip(1));

                var nearbyLocations = await lazyClock.Value.SearchForSuburbAsync(lastSearchedTerm, otherPostcodes, cancelToken);
                cancelToken.ThrowIfCancellationRequested();

                await lazyMainThread.Value.InvokeOnMainThreadAsync(new ResultsCopyContext { Owner = this, Source = nearbyLocations }.CopySourceResults);
            }
            catch (OperationCanceledException)
            {
                // Do nothing, search term has changed.
            }
            catch (System.Exception e)
            {
                // Other failures show a generic snackbar and are logged, while cancellation is
                // silent.
                lazyNavigation.Value.ShowSnackBar(AppResources.GenericError, SnackBarStyle.Default, null, null, false);
                LogError(e);
            }
            finally
            {
                // Running in finally resets on success, cancellation and error alike.
                await lazyMainThread.Value.InvokeOnMainThreadAsync(ResetAndNotify);
            }
        }

        async Task ChangeLocateMeViewState(bool messageShown)
        {
            if (await IsOshcSessionAsync())
            {
                return;
            }

            // Unless messageShown is true, an already saved flag skips the offer, and a missing
            // value counts as false.
            if (!messageShown
                && (await lazyConnectivity.Value.GetBoolAsync(Constants.Properties.MembersFirstPlatinumOptionApiCallInteractedKey)).GetValueOrDefault(false))
            {
                return;
            }

            if (IsLocatedInAustralia || ZoomLevel >= 8)
            {
                var message = AppResources.MembersFirstPlatinumOptionMessage;

                lazyNavigation.Value.ShowSnackBarWithClickableText(
                    message,
                    AppResources.MembersFirstPlatinumOptionMessageClickableText,
                    RefreshProvidersAsync,
                    TimeSpan.FromSeconds(10),
                    AppResources.MembersFirstPlatinumOptionButton,
                    SelectSuburbAsync,
                    false);

                analyticsService.Value.LogEvent(StringTable.Text169, null, false, false, null);

                // Once saved, later calls with messageShown false return at the check above.
                await lazyConnectivity.Value.SaveBoolAsync(Constants.Properties.MembersFirstPlatinumOptionApiCallInteractedKey, true);
            }
        }
    }
}
