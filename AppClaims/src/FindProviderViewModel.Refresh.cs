/*
 * Map-screen helpers for finding providers: opening a configured web page, selecting the nearest
 * qualifying practice, and reloading the suburb outline and the practices near the camera. Two
 * semaphores keep steps from overlapping: locationGate guards the lazy lookup of pageUri, and
 * refreshGate allows one boundary fetch at a time. Selection waits for any refresh stored in
 * pendingRefresh, then searches practicesById. Cancellation is swallowed in the refresh methods,
 * and the results they set are only written when no cancellation was requested.
 */
#pragma warning disable CS0108

namespace App.Claims
{
    #region Usings
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.GarvaRel.Core.Services;
    using Bravavel.Mobile.GarvaRel.Core.Services.AWS;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
    using Bravavel.Mobile.GarvaRel.Core.Services.Errors;
    using Bravavel.Mobile.GarvaRel.Core.Services.Storage;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
    using Refit;
    #endregion

    public sealed partial class FindProviderViewModel : ConnectivityViewModel, ISearchableResults<SuburbInfo>
    {
        private async Task ShowMembersFirstPage()
        {
            analyticsService.Value.LogEvent(StringTable.Text171);
            try
            {
                // Holding the gate while the URI is read means concurrent calls wait for one
                // config lookup; a null result is not cached, so the next call retries.
                await locationGate.WaitAsync();

                if (pageUri == null)
                {
                    pageUri = await lazyPreferences.Value.GetUriAsync(ConfigurationKeys.BravavelMFPWebPageUrl);
                }

                if (pageUri != null)
                {
                    lazyMap.Value.ShowWebPage(pageUri, false);
                }
            }
            finally
            {
                locationGate.Release();
            }
        }

        private async Task SelectNearestPlatinumPractice()
        {
            analyticsService.Value.LogEvent(StringTable.Text170);
            // The members-first filter is swapped for all providers before the search runs.
            if (ProviderFilter == ProviderFilter.MembersFirst)
            {
                ProviderFilter = ProviderFilter.AllProviders;
            }

            // A cancelled in-flight refresh ends the selection without raising anything; any other
            // exception from that refresh propagates to the caller.
            if (pendingRefresh != null)
            {
                bool refreshed = true;
                try
                {
                    await pendingRefresh;
                }
                catch (OperationCanceledException)
                {
                    refreshed = false;
                }

                if (!refreshed)
                {
                    return;
                }
            }

            // Short-circuiting means WithinBoundaryTest is never called when the location is
            // unknown; if the user is outside the boundary or unknown, the camera centre is the
            // origin instead.
            bool isWithinBoundary = CurrentLocation != null
                                    && WithinBoundaryTest != null
                                    && await WithinBoundaryTest(CurrentLocation);
            Position userPosition = isWithinBoundary ? CurrentLocation : CameraLocation;

            if (HasPannedResults)
            {
                // Every known practice is sorted by distance from the origin and the first
                // platinum one wins, so the result is null when none qualifies.
                Practice nearestPractice = practicesById.Values
                                                        .OrderBy(new NearestPracticeState { Origin = userPosition }.DistanceFrom)
                                                        .FirstOrDefault(practice => IsPlatinumPartnership(practice));
                // Listeners can receive null here when no platinum practice was found.
                practiceSelected.Raise(this, nearestPractice);
            }
        }

        private async Task RefreshSuburbBoundary(CancellationToken cancellationToken = default)
        {
            // The gate is released only if WaitAsync actually acquired it; cancelling while
            // waiting would otherwise release a slot never taken and raise the semaphore count.
            bool gateHeld = false;
            try
            {
                await refreshGate.WaitAsync(cancellationToken);
                gateHeld = true;
                // Checking again after acquiring, and again after the fetch, keeps a cancelled
                // request from overwriting SuburbBoundary.
                cancellationToken.ThrowIfCancellationRequested();

                if (SelectedSuburb != null)
                {
                    string suburbId = SelectedSuburb.SuburbId;
                    List<List<Position>> boundary = await lazyClock.Value.SearchForBoundariesAsync(suburbId, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    SuburbBoundary = boundary;
                }
                else
                {
                    SuburbBoundary = null;
                }
            }
            catch (OperationCanceledException)
            {
                // YOLO - we don't care if it's cancelled
            }
            finally
            {
                if (gateHeld)
                {
                    refreshGate.Release(1);
                }
            }
        }

        private async Task RefreshClusters(CancellationToken cancellationToken = default)
        {
            // Nothing loads until both corners are known and the map is zoomed past 3, e.g.
            // ZoomLevel 3 returns here while 3.5 continues.
            if (TopLeftPosition == null || BottomRightPosition == null || ZoomLevel <= 3f)
            {
                return;
            }

            try
            {
                if (IsOshcMember)
                {
                    // The search radius is derived from the visible region, and the search is
                    // centred on the camera rather than the user.
                    double startRadius = GetHalfDistance();
                    IList<Practice> oshcPractices = await lazyClock.Value.GetDoctorsAsync(CameraLocation, startRadius, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    await LoadNearbyPracticesAsync(cancellationToken, oshcPractices);
                }
                else if (IsUnfiltered)
                {
                    // Unfiltered mode fetches nothing and logs no success event.
                    return;
                }
                else
                {
                    double radiusInKms = GetHalfDistance();
                    IList<Practice> practices = await lazyClock.Value.GetProvidersAsync(
                                                    ProviderCategory,
                                                    ProviderType,
                                                    CameraLocation,
                                                    radiusInKms,
                                                    null,
                                                    cancellationToken: cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    await LoadNearbyPracticesAsync(cancellationToken, practices);
                }

                // Logged only after a branch has loaded practices, since the unfiltered branch has
                // already returned.
                analyticsService.Value.LogEvent(StringTable.Text162);
            }
            catch (ApiException exception)
            {
                // API failures are logged and reported with their message; exceptions of other
                // types are not caught here.
                LogError(exception);
                analyticsService.Value.LogEvent(
                    StringTable.Text163,
                    new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(StringTable.Text175, exception.Message)
                    });
            }
            catch (OperationCanceledException)
            {
                // YOLO - we don't care if it's cancelled
            }
        }
    }
}
