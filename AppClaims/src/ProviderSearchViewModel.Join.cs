/*
 * Gives the partial class the member names its other pieces call, and routes each one to the
 * member that does the work with its arguments passed straight through. Two entries build a small
 * closure object on each call instead of forwarding. ProgressBarViewVisibility turns a visible
 * flag into bottom-sheet events. CopyResults converts suburb results for the PostcodeSuburb
 * overload. SearchFilters exposes single Practice checks and keys as static methods.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model;

    // Joins: the pieces of ProviderSearchViewModel5 call their own members under other names.
    public sealed partial class ProviderSearchViewModel5
    {
        private Task WatchLocationAsync() => StartSearch();

        private Task UpdateLocationOnMainThreadAsync() => LocateUserAsync();

        private Task StartLocationTrackingAsync(CancellationToken cancellationToken) => LoadProviderFiltersAsync(cancellationToken);

        private void RefreshCamera() => ZoomToSelectedSuburb();

        private CancellationToken GetCalculationToken() => RenewSearchToken();

        private Task CompleteCalculationAsync(CancellationToken cancellationToken) => DelayedRefreshAsync(cancellationToken);

        private Task StopCalculationAsync(CancellationToken cancellationToken) => DrawMarker(cancellationToken);

        private Task RefreshMapAsync(CancellationToken cancellationToken) => DrawBoundaries(cancellationToken);

        private Task RunSearchAsync(bool isFilter) => LoadDentistResultsAsync(isFilter);

        private Task ShowResultsAsync(bool includeAll) => LoadPreferenceAsync(includeAll);

        private Task WaitForSearchAsync() => DebounceSearchAsync();

        /// <summary>
        /// The argument order differs here: AddPracticesAsync takes the token first and the
        /// practices second.
        /// </summary>
        private Task ProcessPracticesAsync(IEnumerable<Practice> practices, CancellationToken cancellationToken) => AddPracticesAsync(cancellationToken, practices);

        /// <summary>
        /// The closure receives SearchTerm's value at the moment of this call, not a link to the
        /// property.
        /// </summary>
        private Task ProviderListFilterWithTextIfTimerNotRunning() => new SearchTermClosure { owner = this, searchTerm = SearchTerm }.RunSuburbSearchAsync();

        /// <summary>
        /// A fresh DistanceSortClosure is built for every practice measured, and only owner is set
        /// on it.
        /// </summary>
        private double GetDistanceFromCamera(Practice practice) => new DistanceSortClosure { owner = this }.GetDistanceFromCamera(practice);

        // As the running FindProviderViewModel does around a suburb search: the first state as it starts,
        // the second state and the results-cleared event when it ends.
        private void ProgressBarViewVisibility(bool visible)
        {
            // A visible value of true raises Collapsed and false raises Expanded, both on
            // suburbChangedSource.
            suburbChangedSource.Raise(this, new BottomSheetStateChangedEventArgs(visible ? BottomSheetState.Collapsed : BottomSheetState.Expanded));
            if (!visible)
            {
                filtersChangedSource.Raise(this, EventArgs.Empty);
            }
        }

        // The running search service answers with SuburbInfo, this screen lists PostcodeSuburb (the same fields).
        private void CopyResults(IList<SuburbInfo> source) => CopyResults(source.Select(s => new PostcodeSuburb { SuburbName = s.SuburbName, PostCode = s.PostCode, State = s.State, Position = s.Position, SuburbId = s.SuburbId }).ToList());

        /// <summary>
        /// True only for MembersFirstPlatinum; every other PartnershipType, None included, gives
        /// false.
        /// </summary>
        private static bool IsMembersFirstPlatinum(Practice practice) => practice.Type == PartnershipType.MembersFirstPlatinum;

        private static class SearchFilters
        {
            internal static bool IsBravavelOwnedOptical(Practice practice) => practice.IsBravavelOwnedOpticalProvider;

            internal static string GetDisplayName(Practice practice) => practice.Name;

            internal static int GetPriorityOrder(Practice practice) => practice.PriorityOrder;

            /// <summary>
            /// Reads the IsPractice flag; the practice's Name is not examined.
            /// </summary>
            internal static bool HasPracticeName(Practice practice) => practice.IsPractice;

            /// <summary>
            /// True only when Type is PartnershipType.None, so any partnership,
            /// MembersFirstPlatinum included, gives false.
            /// </summary>
            internal static bool IsPracticeType(Practice practice) => practice.Type == PartnershipType.None;
        }
    }
}
