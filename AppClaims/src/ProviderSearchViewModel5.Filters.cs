/*
 * Loads and sorts the provider filters behind the category list, decides from the member's
 * ancillary cover whether an extra filter applies, and sends newly seen practices to the map.
 * Filter loading shows a wait indicator and releases searchLock when it finishes. Practice
 * additions are serialised by panLock and recorded in practiceMap, so a practice already in the
 * map is not raised again. Location listening is started and stopped through the location
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Find providers view model.
    /// </summary>
    public sealed partial class ProviderSearchViewModel5 : NetworkAwareViewModel, IMessageHandler<PostcodeSuburb>
    {
        /// <summary>
        /// Loads the provider filters and refreshes the provider categories.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token instance.</param>
        public async Task LoadProviderFiltersAsync(CancellationToken cancellationToken)
        {
            // The finally block dismisses the wait indicator and releases searchLock on every
            // exit, including cancellation and fetch failures, so the caller must already hold
            // searchLock when calling this.
            try
            {
                ProviderCategories.Clear();
                ProviderFilters.Clear();
                await practiceRepository.Value.ShowWaitAsync();

                suburbs = await boundaryService.Value.GetProviderFiltersAsync(membershipService.Value.IsOshcMember, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                // suburbs is stored sorted ascending by DisplayOrder before LoadProviderCategories
                // runs on the main thread; for example, orders 3, 1, 2 become 1, 2, 3.
                suburbs = suburbs.OrderBy(filter => filter.DisplayOrder).ToList();

                await uiDispatcher.Value.InvokeOnMainThreadAsync(LoadProviderCategories);
            }
            finally
            {
                await practiceRepository.Value.DismissWaitAsync();
                searchLock.Release();
            }
        }

        /// <summary>
        /// Checks whether an additional filter is required.
        /// </summary>
        private async Task<bool> RequiresAdditionalFilterAsync()
        {
            if (membershipService.Value.Membership?.Cover?.ProductDetailsForCover?.AncillaryProduct != null)
            {
                string refId = membershipService.Value.Membership?.Cover?.ProductDetailsForCover?.AncillaryProduct?.RefId;
                if (string.IsNullOrEmpty(refId))
                {
                    // Without a RefId, the answer comes from selectedPage, which is filled from
                    // the ancillary option id only if it is not already set. The membership
                    // refresh runs in the background and is not awaited, so this result uses the
                    // current data.
                    if (!selectedPage.HasValue)
                    {
                        selectedPage = membershipService.Value.GetAncillaryOptId();
                    }

                    TaskExtensions.ObserveFaults(Task.Run(() => RefreshMembershipAsync()));
                    return reservedSlots.Any(id => id == selectedPage);
                }

                // Otherwise the cached JSON list under Orange5060Ids decides: the filter is
                // required when any item's Id equals refId, and an empty cache string or a null
                // deserialisation falls through to false.
                string orangeIds = await practiceCache.Value.GetStringAsync(ConfigurationKeys.Orange5060Ids);
                if (!string.IsNullOrEmpty(orangeIds))
                {
                    var items = JsonConvert.DeserializeObject<IList<CachedItem>>(orangeIds);
                    if (items != null)
                    {
                        return items.Any(item => item.Id == refId);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the practices that are not on the map yet and raises the loaded event for them.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token instance.</param>
        /// <param name="practices">The practices to add.</param>
        private async Task AddPracticesAsync(CancellationToken cancellationToken, IEnumerable<Practice> practices)
        {
            // lockTaken stops the finally block from releasing panLock when WaitAsync was
            // cancelled before acquiring it; cancellation anywhere in the method is swallowed, so
            // it just ends quietly.
            bool lockTaken = false;
            try
            {
                await panLock.WaitAsync(cancellationToken);
                lockTaken = true;

                cancellationToken.ThrowIfCancellationRequested();
                var newPractices = new List<Practice>();
                foreach (var practice in practices)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // A practice equal to one already in the map is skipped, so repeated calls
                    // raise only newly seen practices, and each accepted one is recorded under its
                    // PracticeId.
                    if (!practiceMap.Values.Distinct().Contains(practice))
                    {
                        newPractices.Add(practice);
                        practiceMap.Add(practice.PracticeId, practice);
                    }
                }

                // Only the new practices are filtered by ProviderFilter and sent with the map
                // request event.
                var filteredPractices = FilterPractices(newPractices, ProviderFilter);
                mapRequestedSource.Raise(this, new LoadEventArgs(filteredPractices));
                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                if (lockTaken)
                {
                    panLock.Release();
                }
            }
        }

        /// <summary>
        /// Being async void, this returns to the caller before listening has started, and the
        /// caller cannot await it.
        /// </summary>
        public async void StartLocationUpdates()
        {
            await locationProvider.Value.StartListeningForLocationAsync();
        }

        public async void StopLocationUpdates()
        {
            await locationProvider.Value.StopListeningForLocationAsync();
        }
    }
}
