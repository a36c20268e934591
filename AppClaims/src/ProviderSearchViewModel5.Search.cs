/*
 * Filters, resets and starts provider searches, tracks the user's location and zoom, and tells
 * listeners about bottom sheet and filter changes. Reset cancels pending suburb and camera work,
 * collapses the sheet, logs the reset, then restarts the search. Provider searches share one
 * cancellation source, so starting a new one cancels the one before. The nested closure classes
 * hold captured values (a search term, an anchor position, a token with practices) for suburb
 * lookup and distance sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    public sealed partial class ProviderSearchViewModel5 : NetworkAwareViewModel, IMessageHandler<PostcodeSuburb>
    {
        /// <summary>
        /// Runs once, before any static member of the type is first used, and sets the shared
        /// default position, camera lock object and reserved slot values.
        /// </summary>
        static ProviderSearchViewModel5()
        {
            DefaultLocation = new Position { Longitude = 133.7751, Latitude = -25.2744 };
            cameraLock = new object();
            reservedSlots = new[] { 440, 439 };
        }

        private IEnumerable<Practice> FilterPractices(IEnumerable<Practice> practices, ProviderFilter filter)
        {
            // Each branch turns the source into a list once, and the Where filter then runs lazily
            // over that list. MembersFirst also keeps practices with no partnership type. Any
            // other filter value returns every practice.
            switch (filter)
            {
                case ProviderFilter.MembersFirst:
                    return practices.ToList().Where(practice => practice.Type == PartnershipType.None || practice.Type == PartnershipType.MembersFirst);
                case ProviderFilter.MembersFirstPlatinum:
                    return practices.ToList().Where(practice => practice.Type == PartnershipType.MembersFirstPlatinum);
                case ProviderFilter.MembersFirstUltimate:
                    return practices.ToList().Where(practice => practice.Type == PartnershipType.MembersFirstUltimate);
                default:
                    return practices.ToList();
            }
        }

        private void ResetSearch()
        {
            // Pending suburb and camera operations are cancelled before the sheet collapses, so
            // their results are not applied after the reset.
            suburbCancellation?.Cancel();
            cameraCancellation?.Cancel();
            suburbChangedSource.Raise(this, new BottomSheetStateChangedEventArgs(BottomSheetState.Collapsed));

            StartCalculation();

            analyticsTracker.Value.LogEvent(
                AnalyticsEvents.ProviderSearchReset,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(AnalyticsEvents.ProviderCategoryParameter, ProviderCategory.ToString()),
                    new KeyValuePair<string, string>(AnalyticsEvents.ProviderTypeParameter, ProviderType.ToString())
                },
                false,
                false,
                null);

            // The returned task is not awaited, so ResetSearch returns before the restarted search
            // ends.
            RestartSearchAsync();
        }

        private CancellationToken RenewSearchToken()
        {
            // The old source is cancelled before it is replaced, so only the newest search keeps a
            // live token.
            providerCancellation?.Cancel();
            providerCancellation = new CancellationTokenSource();
            return providerCancellation.Token;
        }

        private void LogException(Exception exception)
        {
            logger.Value.LogHandledException(exception);
        }

        private void NavigateToSearch()
        {
            suburbLookup.Value.NavigateTo(ResourceStrings.GetString(50416));
        }

        private bool IsCategorySelected(ProviderFilter2 filter)
        {
            return filter.Category == ProviderCategory;
        }

        private Task StartSearch()
        {
            return StartLocationTrackingAsync(panCancellation.Token);
        }

        private async Task LocateUserAsync()
        {
            // The flag is cleared before the lookup. The zoom of 15 then applies only if a
            // location came back and the flag is true again at the check.
            IsLocatedInAustralia = false;
            CurrentLocation = await locationProvider.Value.GetCurrentLocationAsync();

            if (CurrentLocation != null && IsLocatedInAustralia)
            {
                ZoomLevel = 15f;
            }
            else
            {
                // A zoom that is not zero is kept, for example 8 stays 8, while 0 becomes 3.
                ZoomLevel = Math.Abs(ZoomLevel) > float.Epsilon ? ZoomLevel : 3;
            }
        }

        private void LoadProviderCategories()
        {
            ProviderFilters.Add(ProviderFilter.AllProviders);
            ProviderFilters.Add(ProviderFilter.MembersFirst);

            // With exactly one suburb entry, its category is selected and is the only one listed.
            // Otherwise NotDecided comes first, followed by each entry's category. With no
            // entries, only NotDecided is listed.
            if (suburbs.Count == 1)
            {
                ProviderFilter2 onlyFilter = suburbs.FirstOrDefault();
                ProviderCategory = onlyFilter.Category;
                ProviderCategories.Add(onlyFilter.Category);
                return;
            }

            ProviderCategory = ProviderCategory.NotDecided;
            ProviderCategories.Add(ProviderCategory);
            foreach (ProviderFilter2 filter in suburbs)
            {
                ProviderCategories.Add(filter.Category);
            }
        }

        private void ZoomToSelectedSuburb()
        {
            // Both the suburb position and the camera location must be known before a distance can
            // be measured.
            if (SelectedSuburb?.Position == null || CameraLocation == null)
            {
                return;
            }

            // Background work runs only when the camera is under 0.08 from the suburb and the zoom
            // equals 15.
            if (SelectedSuburb.Position.DistanceTo(CameraLocation) < 0.08f && Math.Abs(ZoomLevel - 15f) < float.Epsilon)
            {
                RunInBackground(true);
            }
        }

        private void NotifyStateChanged()
        {
            suburbChangedSource.Raise(this, new BottomSheetStateChangedEventArgs(BottomSheetState.Expanded));
        }

        private void ClearResults()
        {
            Results.Clear();
            filtersChangedSource.Raise(this, EventArgs.Empty);
        }

        private void ClearResultsAndNotify()
        {
            suburbChangedSource.Raise(this, new BottomSheetStateChangedEventArgs(BottomSheetState.Collapsed));
            filtersChangedSource.Raise(this, EventArgs.Empty);
        }

        private sealed class SearchTermClosure
        {
            /// <summary>
            /// The term captured when the lookup began. It can differ from the owner's current
            /// SearchTerm, which the match check reads instead.
            /// </summary>
            public string searchTerm;
            public ProviderSearchViewModel5 owner;

            internal async Task RunSuburbSearchAsync()
            {
                // Terms of two or more characters wait for a search, unless the owner's term
                // equals the selected suburb's postcode, separator and Pascal-cased name.
                if (searchTerm != null && searchTerm.Length >= 2)
                {
                    bool matchesSelectedSuburb = owner.SelectedSuburb != null
                        && owner.SearchTerm.Equals(string.Concat(
                            owner.SelectedSuburb.PostCode,
                            ResourceStrings.GetString(50454),
                            StringExtensions2.ToPascalCase(owner.SelectedSuburb.SuburbName, false)));

                    if (!matchesSelectedSuburb)
                    {
                        await owner.WaitForSearchAsync();
                    }
                }

                // A null, empty or whitespace-only term collapses the sheet on the main thread. A
                // one-character term such as "a" neither waits nor collapses.
                if (string.IsNullOrEmpty(searchTerm?.Trim()))
                {
                    await owner.uiDispatcher.Value.InvokeOnMainThreadAsync(NotifySuburbChanged);
                }
            }

            internal void NotifySuburbChanged()
            {
                owner.suburbChangedSource.Raise(owner, new BottomSheetStateChangedEventArgs(BottomSheetState.Collapsed));
            }
        }

        private sealed class LocationClosure
        {
            public Position anchorPosition;

            internal double DistanceFrom(Practice practice)
            {
                // Measures from the captured anchor, so each practice in a sort is compared
                // against the same point.
                return practice.Location.DistanceTo(anchorPosition);
            }
        }

        private sealed partial class DistanceSortClosure
        {
            public CancellationToken cancellationToken;
            public IEnumerable<Practice> practices;
            public ProviderSearchViewModel5 owner;

            internal double GetDistanceFromCamera(Practice practice)
            {
                // Outside Australia, distance is measured from the current camera location.
                // Otherwise each practice's stored Distance is used.
                if (!owner.IsLocatedInAustralia)
                {
                    return practice.Location.DistanceTo(owner.CameraLocation);
                }

                return practice.Distance;
            }
        }
    }
}
