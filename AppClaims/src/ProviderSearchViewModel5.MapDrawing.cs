/*
 * Chooses the practice nearest the user or camera, loads the selected suburb's boundary, and
 * fetches practice markers for the visible region. The methods share view-model state such as
 * pendingLoad, practiceMap, selectionLock and the camera bounds, and treat cancellation as a quiet
 * exit. Boundary and marker loads recheck their token after each service call so results from a
 * cancelled request are not applied.
 */
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Refit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public sealed partial class ProviderSearchViewModel5 : NetworkAwareViewModel, IMessageHandler<PostcodeSuburb>
    {
        public async Task SelectNearestPracticeAsync()
        {
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.FindNearestPractice, null, false, false, null);

            if (ProviderFilter == ProviderFilter.MembersFirst)
            {
                ProviderFilter = ProviderFilter.AllProviders;
            }

            // Waits for any in-flight load first; if it was cancelled, the search is abandoned,
            // while other exceptions propagate.
            if (pendingLoad != null)
            {
                var proceedWithSearch = true;

                try
                {
                    await pendingLoad;
                }
                catch (OperationCanceledException)
                {
                    proceedWithSearch = false;
                }

                if (!proceedWithSearch)
                {
                    return;
                }
            }

            // PositionFilter runs only when CurrentLocation and the filter both exist; a false
            // result or a missing value makes CameraLocation the origin.
            var located = CurrentLocation != null && PositionFilter != null && await PositionFilter(CurrentLocation);
            var origin = located ? CurrentLocation : CameraLocation;

            if (HasPannedResults)
            {
                // Takes the closest practice to the origin that passes IsMembersFirstPlatinum;
                // nearest is null when none pass and is raised anyway.
                var nearest = practiceMap.Values
                    .OrderBy(practice => DistanceFrom(practice, origin))
                    .FirstOrDefault(IsMembersFirstPlatinum);

                practiceSelectedSource.Raise(this, nearest);
            }
        }

        private async Task DrawBoundaries(CancellationToken token)
        {
            var acquired = false;

            try
            {
                await selectionLock.WaitAsync(token);
                // Release is called only when WaitAsync succeeded, since a cancelled wait never
                // took a slot.
                acquired = true;

                token.ThrowIfCancellationRequested();

                if (SelectedSuburb != null)
                {
                    var id = SelectedSuburb.SuburbId;
                    var result = await this.boundaryService.Value.SearchForBoundariesAsync(id, token);

                    // A cancellation during the service call discards the fetched result rather
                    // than assigning it.
                    token.ThrowIfCancellationRequested();
                    SuburbBoundary = result;
                }
                else
                {
                    SuburbBoundary = null;
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                if (acquired)
                {
                    selectionLock.Release();
                }
            }
        }

        private async Task DrawMarker(CancellationToken cancellationToken)
        {
            // Without both corner positions, or at zoom 3 or below, no markers are fetched at all.
            if (TopLeftPosition == null || BottomRightPosition == null || ZoomLevel <= 3f)
            {
                return;
            }

            try
            {
                // When IsOshcMember is true, only doctors are fetched, ignoring ProviderCategory,
                // ProviderType and IsUnfiltered.
                if (IsOshcMember)
                {
                    var searchRadius = GetSearchRadius();

                    var doctors = await this.boundaryService.Value.GetDoctorsAsync(CameraLocation, searchRadius, cancellationToken);

                    cancellationToken.ThrowIfCancellationRequested();
                    await ProcessPracticesAsync(doctors, cancellationToken);
                }
                else
                {
                    // When IsUnfiltered, this branch returns before any fetch and without logging
                    // CategoryMarkerLoaded.
                    if (IsUnfiltered)
                    {
                        return;
                    }

                    var searchRadius = GetSearchRadius();

                    // Draw Practices
                    var searchResults = await this.boundaryService.Value.GetProvidersAsync(ProviderCategory, ProviderType, CameraLocation, searchRadius, null, cancellationToken);

                    cancellationToken.ThrowIfCancellationRequested();
                    await ProcessPracticesAsync(searchResults, cancellationToken);
                }

                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.CategoryMarkerLoaded, null, false, false, null);
            }
            catch (ApiException ex)
            {
                // API failures are logged and sent to analytics with their message, and
                // cancellations end silently; neither propagates to the caller.
                LogException(ex);
                this.analyticsTracker.Value.LogEvent(
                    AnalyticsEvents.CategoryMarkerLoadFailed,
                    new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(AnalyticsEvents.ErrorMessageParameter, ex.Message)
                    },
                    false,
                    false,
                    null);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
