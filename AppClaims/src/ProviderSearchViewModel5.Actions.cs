/*
 * Actions of the provider search screen: loading practices into the view, finding practices by id,
 * rebuilding the provider type and member filter lists, and starting background search, map,
 * camera and location work. Several methods cancel the previous CancellationTokenSource of their
 * kind, replace it and start a Task with the new token, so a newer request supersedes an older
 * one. practiceMap is the shared lookup for finding, calling, navigating to and filtering
 * practices. Dispose cancels every source and empties the collections.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.Services.Common;
    using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

    /// <summary>
    /// ViewModel for find a practice screen.
    /// </summary>
    public sealed partial class ProviderSearchViewModel5 : NetworkAwareViewModel, IMessageHandler<PostcodeSuburb>
    {
        /// <summary>
        /// Updates the search suburb boundary
        /// </summary>
        public void ClearSuburbBoundary()
        {
            SuburbBoundary = null;
        }

        /// <summary>
        /// Updates the result list based on the results received.
        /// </summary>
        /// <param name="results">List of practices to show</param>
        public void LoadPractices(IEnumerable<Practice> results)
        {
            // Cancelling the earlier source first means an earlier call still inside its delay
            // fails the token check below, so only the newest batch of results is processed.
            this.locationCancellation?.Cancel();
            this.locationCancellation = new CancellationTokenSource();

            var token = this.locationCancellation.Token;

            Task.Run(async () =>
                         {
                             // The 20 ms wait lets a quick burst of calls collapse: if
                             // LoadPractices runs again within it, this run is cancelled at the
                             // next line.
                             await Task.Delay(20);

                             token.ThrowIfCancellationRequested();

                             // The main-thread callback only starts a thread-pool task, so
                             // ProcessPracticesAsync itself runs off the main thread with the same
                             // token. The returned task is not awaited here.
                             this.uiDispatcher.Value.InvokeOnMainThreadAsync(() =>
                                                                                 {
                                                                                     return Task.Run(
                                                                                         async () =>
                                                                                             {
                                                                                                 await this
                                                                                                     .ProcessPracticesAsync(
                                                                                                         results,
                                                                                                         token);
                                                                                             });
                                                                                 });
                         }, token);
        }

        /// <summary>
        /// Gets Practice by PracticeId.
        /// </summary>
        /// <param name="pracId">Practice Id.</param>
        /// <returns>Practice having the given Id.</returns>
        public Practice FindPracticeById(string pracId)
        {
            // An unknown id gives null, so callers must check the result.
            if (!this.practiceMap.TryGetValue(pracId, out var practice))
            {
                return null;
            }

            return practice;
        }

        /// <summary>
        /// Updates the provider type list based on search results.
        /// </summary>
        public void UpdateProviderTypes()
        {
            // The selection is captured before the list is cleared so the check at the end can
            // tell whether it is still offered.
            var existingPracticeType = this.ProviderType;

            this.ProviderTypes.Clear();

            // The first suburbs entry whose Category matches the current ProviderCategory supplies
            // the types. When suburbs is null the null-conditional chain yields null and only
            // Empty is listed.
            var filterType = this.suburbs?.FirstOrDefault(providerType =>
                                                              providerType.Category == ProviderCategory)
                             .Types;

            // Empty is always the first entry, so the list is never empty and the reset below
            // always picks a listed item.
            this.ProviderTypes.Add(Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderType.Empty);

            if (filterType != null)
            {
                foreach (var valueWithSubType in filterType)
                {
                    this.ProviderTypes.Add(valueWithSubType);
                }
            }

            // If the previous type is no longer offered, both type and filter fall back to their
            // defaults. For example, a selected type absent from the new category resets to Empty
            // with AllProviders.
            if (!this.ProviderTypes.Contains(existingPracticeType))
            {
                this.ProviderType = Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderType.Empty;
                this.ProviderFilter = Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderFilter.AllProviders;
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Unregistration runs whether or not disposing is true.
            this.messenger.Value.Unregister<LocationChangedMessage>(this);

            if (disposing)
            {
                // Cancelling all six sources signals every running operation tied to them to stop
                // at its next token check.
                this.panCancellation?.Cancel();
                this.suburbCancellation?.Cancel();
                this.providerCancellation?.Cancel();
                this.cameraCancellation?.Cancel();
                this.locationCancellation?.Cancel();
                this.mapCancellation?.Cancel();

                // practiceMap is emptied but kept, while the other collections are also set to
                // null.
                this.practiceMap?.Clear();

                this.results?.Clear();
                this.results = null;

                this.providerCategories?.Clear();
                this.providerCategories = null;

                this.providerTypes?.Clear();
                this.providerTypes = null;

                this.listResults?.Clear();
                this.listResults = null;

                this.PositionFilter = null;
            }

            base.Dispose(disposing);
        }

        private void RestartLocationWatch()
        {
            // A new pan token replaces the old one before the watch restarts.
            this.panCancellation?.Cancel();
            this.panCancellation = new CancellationTokenSource();

            // The wait blocks the calling thread until searchLock is available. It is not released
            // in this method.
            this.searchLock.Wait();
            // Neither started operation is awaited, so the location watch and the main-thread
            // update run side by side.
            Task.Run(this.WatchLocationAsync);
            this.uiDispatcher.Value.InvokeOnMainThreadAsync(this.UpdateLocationOnMainThreadAsync);
        }

        private void StartRefreshTimer()
        {
            this.cameraCancellation?.Cancel();
            this.cameraCancellation = new CancellationTokenSource();

            // The token only stops the task from starting if it is already cancelled.
            // RefreshCamera receives no token argument.
            Task.Run(this.RefreshCamera, this.cameraCancellation.Token);
        }

        private void LogMessage(string message)
        {
            // Only the message is logged, with no parameters.
            this.analyticsTracker.Value.LogEvent(message, null, false, false, null);
        }

        private void StartCalculation()
        {
            try
            {
                var token = this.GetCalculationToken();
                // A cancelled token does not make Task.Run throw; that cancellation shows up in
                // pendingLoad. The catch only covers an OperationCanceledException raised
                // synchronously while getting the token or scheduling.
                this.pendingLoad = Task.Run(() => this.CompleteCalculationAsync(token), token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private double GetSearchRadius()
        {
            // Half the corner-to-corner distance, so a circle centred on the midpoint reaches the
            // corners. For example, corners 10 units apart give a radius of 5, in DistanceTo's
            // units.
            return this.BottomRightPosition.DistanceTo(this.TopLeftPosition) / 2;
        }

        private static Position MidpointOf(Position topLeftPosition, Position bottomRightPosition)
        {
            // Each coordinate is a plain average. For example, latitudes -33 and -34 give -33.5,
            // and longitudes 151 and 152 give 151.5.
            var latitude = (bottomRightPosition.Latitude + topLeftPosition.Latitude) / 2;
            var longitude = (bottomRightPosition.Longitude + topLeftPosition.Longitude) / 2;

            return new Position { Latitude = latitude, Longitude = longitude };
        }

        private void CallPractice(string practiceId)
        {
            // An id not in practiceMap is ignored silently and no call is made.
            if (!this.practiceMap.TryGetValue(practiceId, out var selectedPractice))
            {
                return;
            }

            this.providerDirectory.Value.MakeACall(selectedPractice.PhoneNumber);
        }

        private void OnLocationChanged(object sender, LocationChangedMessage message)
        {
            // Messages without a position leave the last known CurrentLocation in place.
            if (message.Position != null)
            {
                this.CurrentLocation = message.Position;
            }
        }

        private void NavigateToPractice(string practiceId)
        {
            if (!this.practiceMap.TryGetValue(practiceId, out var practice))
            {
                return;
            }

            // For a practice in the ExtraProvider category, the criteria also carry the keys of
            // every non-practice entry in practiceMap. Otherwise the shorter form is used.
            var arguments = practice.IsPractice
                            && this.ProviderCategory == Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderCategory.ExtraProvider
                ? new ProviderSearchCriteria(
                    this.IsLocatedInAustralia,
                    this.CurrentLocation,
                    practice,
                    ProviderCategory,
                    ProviderType,
                    this.practiceMap.Where(pra => !pra.Value.IsPractice).Select(prac => prac.Key).ToList())
                : new ProviderSearchCriteria(
                    this.IsLocatedInAustralia,
                    this.CurrentLocation,
                    practice,
                    ProviderCategory,
                    ProviderType);

            this.suburbLookup.Value.NavigateTo(ViewModelLocator.FindProviderDetails, arguments);
            // After navigating, the map camera is moved to the chosen practice.
            this.CameraLocation = practice.Location;
        }

        private void RunInBackground(bool isFilter = false)
        {
            // The search is fire-and-forget; its task and any exception it raises are not observed
            // here.
            Task.Run(() => this.RunSearchAsync(isFilter));
        }

        private void RestartSearchAsync()
        {
            // Replacing mapCancellation makes any earlier map refresh stop at its next token
            // check.
            this.mapCancellation?.Cancel();
            this.mapCancellation = new CancellationTokenSource();

            var token = this.mapCancellation.Token;

            try
            {
                Task.Run(() => this.RefreshMapAsync(token), token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void UpdateMembersFilters()
        {
            // Removing all three first means repeated calls do not stack duplicates.
            this.ProviderFilters.Remove(Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderFilter.MembersFirst);
            this.ProviderFilters.Remove(Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderFilter.MembersFirstUltimate);
            this.ProviderFilters.Remove(Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderFilter.MembersFirstPlatinum);

            // Only dentists get the Ultimate and Platinum filters. MembersFirst is always appended
            // after them.
            if (this.ProviderType == Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderType.Dentist)
            {
                this.ProviderFilters.Add(Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderFilter.MembersFirstUltimate);
                this.ProviderFilters.Add(Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderFilter.MembersFirstPlatinum);
            }

            this.ProviderFilters.Add(Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderFilter.MembersFirst);
        }

        private void OnFilterChanged(Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider.ProviderFilter filter)
        {
            // The pending LoadPractices is cancelled before ListResults is cleared, so a stale
            // batch cannot refill the list after the new filter applies.
            this.resultsClearedSource.Raise(this, EventArgs.Empty);
            this.locationCancellation?.Cancel();
            this.ListResults.Clear();

            // ToList fixes a snapshot of the filtered practices, so the event handlers all see the
            // same set.
            var filteredPractices = this.FilterPractices(this.practiceMap.Values, filter).ToList();
            this.mapRequestedSource.Raise(this, new LoadEventArgs(filteredPractices));

            this.analyticsTracker.Value.LogEvent(
                AnalyticsEvents.ProviderFilterChanged,
                new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(AnalyticsEvents.ProviderFilterName, filter.ToString())
                    },
                false,
                false,
                null);
        }
    }
}
