/*
 * Orders practice search results and fills the bound lists, runs a delayed stop of the
 * calculation, and supplies matching helpers for organizations, members and cached items.
 * SortResultsByDistanceAsync materializes the input once and builds a lazy ordered query. It then
 * enumerates that query on the main thread through uiDispatcher, clearing and refilling
 * ListResults. LoadDentistResultsAsync holds filterLock while it checks the provider type and
 * shows results.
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
        /// Every exception, including cancellation, is swallowed here. A failure or cancellation
        /// can therefore leave ListResults cleared or only partly filled.
        /// </summary>
        private async Task SortResultsByDistanceAsync(IEnumerable<Practice> practices, CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (practices == null)
                {
                    return;
                }

                // workaround to resolve overload of .ToArray for arrays and IEnumerables
                Practice[] result = practices as Practice[] ?? practices.ToArray();

                // Bravavel-owned optical practices come first because true sorts before false in
                // descending order. Ties are then broken by distance, display name, priority,
                // named before unnamed, and practice type.
                IOrderedEnumerable<Practice> orderedResults = result.OrderByDescending(SearchFilters.IsBravavelOwnedOptical)
                    .ThenBy(this.GetDistanceFromCamera)
                    .ThenBy(SearchFilters.GetDisplayName)
                    .ThenBy(SearchFilters.GetPriorityOrder)
                    .ThenByDescending(SearchFilters.HasPracticeName)
                    .ThenBy(SearchFilters.IsPracticeType);

                // The ordering is deferred, so the sort and every GetDistanceFromCamera call
                // actually run inside this main-thread callback, when the foreach enumerates the
                // query.
                await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    this.ListResults.Clear();

                    foreach (Practice item in orderedResults)
                    {
                        // A cancellation mid-loop stops filling the list, and the exception is
                        // caught by the handler below.
                        cancellationToken.ThrowIfCancellationRequested();
                        this.ListResults.Add(item);
                    }
                });

                cancellationToken.ThrowIfCancellationRequested();

                // The refresh timer starts only when the input had no practices and
                // HasPannedResults is false. For example, zero practices with no panning starts
                // it.
                if (!this.HasPannedResults && !result.Any())
                {
                    this.StartRefreshTimer();
                }
            }
            catch (Exception)
            {
                // We do not need to handle anything
            }
        }

        /// <summary>
        /// Clearing first makes source replace the previous contents rather than append to them.
        /// </summary>
        private void CopyResults(IList<PostcodeSuburb> source)
        {
            this.Results.Clear();
            foreach (var item in source)
            {
                this.Results.Add(item);
            }
        }

        private async Task DelayedRefreshAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A cancellation during the 200 ms wait throws OperationCanceledException, which
                // is caught below. The check after it covers a cancellation that arrives just as
                // the delay completes.
                await Task.Delay(200, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                await this.StopCalculationAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private static bool MatchesOrganization(KeyValuePair<string, Practice> entry, Practice target)
        {
            string organizationName = entry.Value.OrganizationName;

            // An entry with no organization name never matches.
            if (organizationName == null)
            {
                return false;
            }

            // The comparison ignores case under invariant culture, so "Smith Dental" matches
            // "SMITH DENTAL".
            return organizationName.Equals(target.Name, StringComparison.InvariantCultureIgnoreCase);
        }

        private async Task LoadDentistResultsAsync(bool includeAll)
        {
            try
            {
                await this.filterLock.WaitAsync();

                // The provider type is read while the lock is held, so results are shown only if
                // it is still Dentist at that point.
                if (this.ProviderType == ProviderType.Dentist)
                {
                    await this.ShowResultsAsync(includeAll);
                }
            }
            finally
            {
                this.filterLock.Release();
            }
        }

        private async Task RefreshMembershipAsync()
        {
            await this.membershipService.Value.RefreshCurrentMembershipAsync();
        }

        private bool MatchesCurrentMember(int id)
        {
            // When selectedPage has no value, GetValueOrDefault yields 0, so an id of 0 matches.
            return id == this.selectedPage.GetValueOrDefault();
        }

        private static bool MatchesMemberId(CachedItem item, string memberId)
        {
            // Both conditions must hold: only Primary items match, and the id comparison is
            // ordinal and case-sensitive.
            return item.CheckType == CachedItem.CheckKind.Primary && item.Id == memberId;
        }

        private static double DistanceFrom(Practice practice, Position origin)
        {
            return practice.Location.DistanceTo(origin);
        }
    }
}
