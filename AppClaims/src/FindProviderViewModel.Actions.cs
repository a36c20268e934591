/*
 * Drives the provider-search map screen: it resets search input, rebuilds the provider-type and
 * filter lists, and looks up practices by place id for calls, navigation and filtering.
 * Long-running work (loading markers, locating the user, recentring on a suburb, refreshing nearby
 * results and suburb boundaries) runs on background tasks. Each kind of task has its own
 * CancellationTokenSource field, and starting a new one cancels the previous one, so only the
 * latest request continues. The practicesById map is the shared lookup used by calls, navigation
 * and filtering. Dispose cancels all these sources and releases the collections.
 */
using Bravavel.Mobile.MyBravavel.Core;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public sealed partial class FindProviderViewModel : ConnectivityViewModel, ISearchableResults<SuburbInfo>
    {
        public void ResetSearchIfTermChanged()
        {
            // Clears the term and suburb only when the current term equals the one recorded on the
            // previous call; either way the current term becomes the new baseline.
            if (lastSearchTerm == SearchTerm)
            {
                this.SearchTerm = string.Empty;
                this.SelectedSuburb = null;
            }
            lastSearchTerm = SearchTerm;
        }

        public void ClearSuburbBoundary()
        {
            SuburbBoundary = null;
        }

        public void RebuildPracticeMarkers(IEnumerable<Practice> practices)
        {
            // Cancels any earlier marker load so an older practice set cannot finish after this
            // one; ApplyProviderFilter cancels the same source.
            locationCts?.Cancel();
            locationCts = new CancellationTokenSource();
            var token = locationCts.Token;
            Task.Run(
                async () => await new PracticeLoadState { Owner = this, Practices = practices, Token = token }.LoadPracticesAsync(),
                token);
        }

        public Practice GetPracticeById(string placeId)
        {
            // Unknown ids return null rather than throwing, so callers must null-check.
            if (!practicesById.TryGetValue(placeId, out var matchedPractice))
            {
                return null;
            }

            return matchedPractice;
        }

        public void UpdateProviderTypes()
        {
            // Kept so the selection can survive the rebuild when the new category still offers it.
            var oldProviderType = ProviderType;

            ProviderTypes.Clear();

            var matchedProviderCategory = categoryGroups?.FirstOrDefault(MatchesSelectedCategory);

            // Empty always sits first, so the list is never empty even when no category matches or
            // categoryGroups is null.
            ProviderTypes.Add(ProviderType.Empty);
            var providerTypes = matchedProviderCategory?.Types;
            if (providerTypes != null)
            {
                foreach (ProviderType providerType in providerTypes)
                {
                    ProviderTypes.Add(providerType);
                }
            }

            // Example: Dentist was selected but the new category lacks it, so type resets to Empty
            // and the filter to AllProviders.
            if (!ProviderTypes.Contains(oldProviderType))
            {
                ProviderType = ProviderType.Empty;
                ProviderFilter = ProviderFilter.AllProviders;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Runs whether or not disposing is true, so the messenger stops delivering positions
            // even on the finaliser path.
            lazyMessenger.Value.Unregister<PositionHolder>(this);

            if (disposing)
            {
                searchCancellation?.Cancel();
                filterCts?.Cancel();
                providerCts?.Cancel();
                cameraCts?.Cancel();
                locationCts?.Cancel();
                refreshCts?.Cancel();
                practicesById?.Clear();
                results?.Clear();
                results = null;
                providerCategories?.Clear();
                providerCategories = null;
                providerTypes?.Clear();
                providerTypes = null;
                listResults?.Clear();
                listResults = null;
                WithinBoundaryTest = null;
            }

            base.Dispose(disposing);
        }

        private void RestartLocationWatcher()
        {
            searchCancellation?.Cancel();
            searchCancellation = new CancellationTokenSource();

            // Blocks the caller on searchGate before either locating task starts.
            searchGate.Wait();
            Task.Run(LocateUserAsync);
            // DetermineLocationAsync is marshalled to the main thread while LocateUserAsync runs
            // on the thread pool.
            lazyMainThread.Value.InvokeOnMainThreadAsync(DetermineLocationAsync);
        }

        private void StartSuburbLoading()
        {
            cameraCts?.Cancel();
            cameraCts = new CancellationTokenSource();
            Task.Run(RecenterOnSuburb, cameraCts.Token);
        }

        private void LogMessage(string message)
        {
            analyticsService.Value.LogEvent(message, null, false, false, null);
        }

        private void StartPositionUpdate()
        {
            try
            {
                // ResetResultsToken supplies the token for this refresh; the running task is kept
                // in pendingRefresh.
                var token = ResetResultsToken();
                pendingRefresh = Task.Run(
                    new NearbyState { Owner = this, Token = token }.RefreshAsync,
                    token);
            }
            catch (OperationCanceledException)
            {
                // ignoring this exception
            }
        }

        private double GetHalfDistance()
        {
            var topLeft = TopLeftPosition;
            var bottomRight = BottomRightPosition;

            // Half the corner-to-corner distance of the visible region, e.g. corners 10 apart give
            // a range of 5.
            var range = bottomRight.DistanceTo(topLeft) / 2;
            return range;
        }

        private static Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Position GetMidpoint(Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Position position, Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Position position1)
        {
            // Plain average of each coordinate, e.g. latitudes -33 and -35 give -34.
            var lat = (position1.Latitude + position.Latitude) / 2;
            var lng = (position1.Longitude + position.Longitude) / 2;

            return new Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Position { Latitude = lat, Longitude = lng };
        }

        private void CallPractice(string placeId)
        {
            // Unknown ids are ignored silently and no call is attempted.
            if (practicesById.TryGetValue(placeId, out var practice))
            {
                lazyMap.Value.MakeACall(practice.PhoneNumber);
            }
        }

        private void OnLocationMessageReceived(object sender, PositionHolder e)
        {
            if (e.Position != null)
            {
                CurrentLocation = e.Position;
            }
        }

        private void NavigateToPractice(string placeId)
        {
            if (!practicesById.TryGetValue(placeId, out var practice))
            {
                return;
            }

            // Extra-provider practices also pass the ids of every practice-flagged entry, so the
            // details screen gets the related set.
            if (practice.IsPractice && ProviderCategory == ProviderCategory.ExtraProvider)
            {
                var extraPracticeIds = practicesById.Where(pair => pair.Value.IsPractice).Select(pair => pair.Key)!.ToList();
                var navigationParam = new ProviderSearchCriteria(IsLocatedInAustralia, CurrentLocation, practice, ProviderCategory, ProviderType, extraPracticeIds);

                lazyDialog.Value.NavigateTo(ViewModelLocator.FindProviderDetails, navigationParam);
            }
            else
            {
                var navigationParam = new ProviderSearchCriteria(IsLocatedInAustralia, CurrentLocation, practice, ProviderCategory, ProviderType);

                lazyDialog.Value.NavigateTo(ViewModelLocator.FindProviderDetails, navigationParam);
            }

            // Set after navigation is requested so the map recentres on and highlights the chosen
            // practice.
            CameraLocation = practice.Location;
            PickedPractice = practice;
        }

        private void StartSearchAsync(bool isRecenter = false)
        {
            // isRecenter becomes IncludeDentists for the notice check, which runs unawaited.
            Task.Run(new ProviderNoticeContext { Owner = this, IncludeDentists = isRecenter }.CheckProviderNoticeAsync);
        }

        private void StartFilterUpdate()
        {
            // A newer filter change cancels the boundary refresh started by the previous one.
            refreshCts?.Cancel();
            refreshCts = new CancellationTokenSource();
            var token = refreshCts.Token;

            try
            {
                Task.Run(
                    async () => await RefreshSuburbBoundary(token),
                    token);
            }
            catch (OperationCanceledException)
            {
                // ignoring this exception
            }
        }

        private void UpdateMembersFirstFilters()
        {
            // Removing before adding means repeated calls for Dentist do not append another copy,
            // and any other type drops the entry.
            ProviderFilters.Remove(ProviderFilter.MembersFirstPlatinum);
            if (ProviderType == ProviderType.Dentist)
            {
                ProviderFilters.Add(ProviderFilter.MembersFirstPlatinum);
            }

            ProviderFilters.Remove(ProviderFilter.MembersFirstUltimate);
            if (ProviderType == ProviderType.Dentist)
            {
                ProviderFilters.Add(ProviderFilter.MembersFirstUltimate);
            }
        }

        private void ApplyProviderFilter(ProviderFilter providerFilter)
        {
            resultsChanged.Raise(this, EventArgs.Empty);
            // Stops an in-flight marker load so it cannot repopulate results that are about to be
            // replaced.
            locationCts?.Cancel();
            ListResults.Clear();

            // Filters every known practice, not only the ones currently listed, then hands the
            // filtered set to suburbChanged listeners.
            var filteredPractices = FilterPractices(practicesById.Values, providerFilter).ToList();
            suburbChanged.Raise(this, new PracticeSelectedArgs(filteredPractices));

            // Records the chosen filter by its enum name for analytics.
            analyticsService.Value.LogEvent(
                StringTable.Text164,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text174, providerFilter.ToString())
                },
                false,
                false,
                null);
        }
    }
}
