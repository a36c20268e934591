/*
 * Starts and stops location listening, reloads the provider filter groups, and decides whether the
 * current membership counts as an OSHC session. RefreshProviderCategories fetches the filter
 * groups, sorts them and loads them on the main thread, and releases searchGate when it finishes.
 * IsOshcSessionAsync matches the ancillary product's RefId against a list of checks stored as
 * JSON, and uses a cached id when RefId is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed partial class FindProviderViewModel : ConnectivityViewModel, ISearchableResults<SuburbInfo>
    {
        /// <summary>
        /// The StartListeningForLocationAsync.
        /// </summary>
        public async void StartListeningForLocationAsync()
        {
            await this.lazyRepository.Value.StartListeningForLocationAsync();
        }

        /// <summary>
        /// The StopListeningForLocationAsync.
        /// </summary>
        public async void StopListeningForLocationAsync()
        {
            await this.lazyRepository.Value.StopListeningForLocationAsync();
        }

        private async Task RefreshProviderCategories(CancellationToken cancellationToken)
        {
            try
            {
                // Both lists are emptied before the fetch, so they stay empty if the fetch fails
                // or is cancelled.
                this.ProviderCategories.Clear();
                this.ProviderFilters.Clear();

                await this.lazyNavigation.Value.ShowWaitAsync();
                this.categoryGroups = await this.lazyClock.Value.GetProviderFiltersAsync(this.lazyMembership.Value.IsOshcMember, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                // OrderBy is stable, so groups with the same DisplayOrder keep the order the
                // service returned.
                this.categoryGroups = this.categoryGroups.OrderBy(x => x.DisplayOrder).ToList();
                await this.lazyMainThread.Value.InvokeOnMainThreadAsync(this.LoadFilters);
            }
            finally
            {
                await this.lazyNavigation.Value.DismissWaitAsync();
                // The caller must already hold searchGate; the finally block releases it even on
                // failure or cancellation.
                this.searchGate.Release();
            }
        }

        private async Task<bool> IsOshcSessionAsync()
        {
            var membership = this.lazyMembership.Value.Membership;

            if (membership?.Cover?.ProductDetailsForCover?.AncillaryProduct == null)
            {
                return false;
            }

            var ancillaryOptId = this.lazyMembership.Value.Membership?.Cover?.ProductDetailsForCover?.AncillaryProduct?.RefId;

            if (string.IsNullOrEmpty(ancillaryOptId))
            {
                if (!this.selectedIndex.HasValue)
                {
                    // selectedIndex is cached, so it is read from membership only once.
                    this.selectedIndex = this.lazyMembership.Value.GetAncillaryOptId();
                }

                TaskExtensions.FireAndForget(Task.Run(async () => await this.lazyMembership.Value.RefreshCurrentMembershipAsync()));
                // The refresh runs without being awaited, so this uses the cached id;
                // GetValueOrDefault turns a null id into 0.
                return PriorityPracticeIds.Any(id => id == this.selectedIndex.GetValueOrDefault());
            }

            var orange5060Ids = await this.lazyPreferences.Value.GetStringAsync(ConfigurationKeys.Orange5060Ids);

            if (!string.IsNullOrEmpty(orange5060Ids))
            {
                var orangeList = JsonConvert.DeserializeObject<IList<ClaimCheck>>(orange5060Ids);
                if (orangeList != null)
                {
                    // True only when a Primary entry's Id equals the RefId; a missing or empty
                    // setting, or JSON null, gives false.
                    return orangeList.Any(order => order.CheckType == ClaimCheck.CheckKind.Primary && order.Id == ancillaryOptId);
                }
            }

            return false;
        }
    }
}
