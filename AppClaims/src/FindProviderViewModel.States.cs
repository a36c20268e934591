/*
 * Nested helper classes hold the state for the provider search view model's asynchronous and
 * main-thread steps, and each exposes one method that is passed as a delegate or task body.
 * Practice loading builds a lazy sorted query and hands it to a context that copies it into
 * ListResults on the main thread, checking the token on every item. Suburb results are copied into
 * Results without a token. The notice check is serialized by the owner's locationGate semaphore,
 * and the load and refresh paths swallow their exceptions instead of passing them on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    public sealed partial class FindProviderViewModel : ConnectivityViewModel, ISearchableResults<SuburbInfo>
    {
        private sealed partial class ProviderSearchContext
        {
            /// <summary>
            /// A new search runs only when searchText has at least two characters and the owner's
            /// SearchTerm differs from the selected suburb's label, which is its post code, a comma
            /// and a space, then its Pascal-cased name. So re-showing the chosen suburb's label
            /// does not search again.
            /// </summary>
            internal async Task RunAsync()
            {
                if (searchText != null && searchText.Length >= 2)
                {
                    if (viewModel.SelectedSuburb == null ||
                        !viewModel.SearchTerm.Equals(string.Concat(
                            viewModel.SelectedSuburb.PostCode,
                            ", ",
                            StringExtensions.ToPascalCase(viewModel.SelectedSuburb.SuburbName, false))))
                    {
                        await viewModel.DisplayNewSearchResultsAsync();
                    }
                }

                // Any non-blank text, even one character, still raises the completion callback on
                // the main thread. If no callback was set, RaiseFilterUpdated is used.
                if (!string.IsNullOrEmpty(searchText?.Trim()))
                {
                    onComplete ??= RaiseFilterUpdated;
                    await viewModel.lazyMainThread.Value.InvokeOnMainThreadAsync(onComplete);
                }
            }
        }

        private sealed class NearestPracticeState
        {
            public Position Origin;

            /// <summary>
            /// Straight distance from Origin to the practice location, usable as a nearest-first
            /// key.
            /// </summary>
            internal double DistanceFrom(Practice practice)
            {
                return practice.Location.DistanceTo(Origin);
            }
        }

        private sealed class PracticeLoadState
        {
            public CancellationToken Token;
            public IEnumerable<Practice> Practices;
            public FindProviderViewModel Owner;

            internal async Task LoadPracticesAsync()
            {
                // Every exception, cancellation included, is caught below, so the load simply ends
                // without results.
                try
                {
                    var context = new SortedResultsContext();
                    // The back link lets the main-thread copy reach Owner and Token.
                    context.LoadState = this;
                    Token.ThrowIfCancellationRequested();

                    if (Practices == null)
                    {
                        return;
                    }

                    // Materializing once means the later Any check does not enumerate the source a
                    // second time.
                    var practices = Practices as Practice[] ?? Practices.ToArray();

                    // Bravavel-owned optical providers come first, because true sorts ahead of
                    // false when descending. Ties then go by distance, display name and priority,
                    // with practice records ahead of others and non-practice-only entries first.
                    // The query is lazy, so the sort actually runs inside CopySortedResults.
                    context.SortedPractices = practices
                        .OrderByDescending(FilterPredicates.Shared.IsBravavelOwnedOpticalProvider)
                        .ThenBy(SortDistance)
                        .ThenBy(FilterPredicates.Shared.GetPracticeDisplayName)
                        .ThenBy(FilterPredicates.Shared.GetPriorityOrder)
                        .ThenByDescending(FilterPredicates.Shared.IsPracticeRecord)
                        .ThenBy(FilterPredicates.Shared.IsPracticeOnly);

                    // Enumeration, and therefore sorting, happens during the copy on the main
                    // thread.
                    await Owner.lazyMainThread.Value.InvokeOnMainThreadAsync(context.CopySortedResults);

                    Token.ThrowIfCancellationRequested();

                    // An empty practice list with no panned results falls back to loading suburbs.
                    if (!Owner.HasPannedResults && !practices.Any())
                    {
                        Owner.StartSuburbLoading();
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Outside Australia the distance is measured to the camera location; inside, the
            /// practice's precomputed Distance is used.
            /// </summary>
            internal double SortDistance(Practice practice)
            {
                if (!Owner.IsLocatedInAustralia)
                {
                    return practice.Location.DistanceTo(Owner.CameraLocation);
                }

                return practice.Distance;
            }
        }

        private sealed class SortedResultsContext
        {
            public IOrderedEnumerable<Practice> SortedPractices;
            public PracticeLoadState LoadState;

            internal void CopySortedResults()
            {
                LoadState.Owner.ListResults.Clear();
                foreach (var practice in SortedPractices)
                {
                    // A cancellation part-way through leaves ListResults holding only the
                    // practices copied so far.
                    LoadState.Token.ThrowIfCancellationRequested();
                    LoadState.Owner.ListResults.Add(practice);
                }
            }
        }

        private sealed class ResultsCopyContext
        {
            public IList<SuburbInfo> Source;
            public FindProviderViewModel Owner;

            internal void CopySourceResults()
            {
                // Results is cleared and refilled, so it ends up holding exactly what Source held.
                Owner.Results.Clear();
                foreach (var suburb in Source)
                {
                    Owner.Results.Add(suburb);
                }
            }
        }

        private sealed class NearbyState
        {
            public FindProviderViewModel Owner;
            public CancellationToken Token;

            internal async Task RefreshAsync()
            {
                try
                {
                    // The 200 ms delay debounces refreshes, and a cancellation during the wait
                    // throws and is caught below.
                    await Task.Delay(200, Token);

                    // This catches a cancellation that arrives just after the delay completes.
                    if (Token.IsCancellationRequested)
                    {
                        return;
                    }

                    await Owner.RefreshClusters(Token);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        private sealed class NameMatchContext
        {
            public Practice TargetPractice;

            internal bool MatchesOrganizationName(KeyValuePair<string, Practice> entry)
            {
                var organizationName = entry.Value.OrganizationName;
                // A practice with no organization name never matches.
                if (organizationName == null)
                {
                    return false;
                }

                return organizationName.Equals(TargetPractice.Name, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        private sealed class ProviderNoticeContext
        {
            public FindProviderViewModel Owner;
            public bool IncludeDentists;

            internal async Task CheckProviderNoticeAsync()
            {
                try
                {
                    await Owner.locationGate.WaitAsync();

                    // The members-first snack bar is dismissed in every case except an
                    // extra-provider dentist search.
                    if (Owner.ProviderCategory != ProviderCategory.ExtraProvider ||
                        Owner.ProviderType != ProviderType.Dentist)
                    {
                        var actionText = AppResources.MembersFirstPlatinumOptionMessage;
                        Owner.lazyNavigation.Value.DismissSnackBar(actionText);
                    }

                    // IncludeDentists only has an effect on this dentist path.
                    if (Owner.ProviderType == ProviderType.Dentist)
                    {
                        await Owner.ChangeLocateMeViewState(IncludeDentists);
                    }
                }
                finally
                {
                    Owner.locationGate.Release();
                }
            }
        }

        private sealed partial class LookupContext
        {
            public FindProviderViewModel Owner;
            public string AncillaryId;
        }
    }
}
