/*
 * Supplies the list of claim modalities and the co-payment summary through a cache, fetching from
 * the claim API when the cache has nothing usable. Before each modality read, a
 * "version;classification;productType" string in storage is compared with the current app version
 * and member details; a mismatch expires the cached modalities, so a change of app version or
 * membership forces a refetch. A successful remote fetch rewrites that string. The lookups by
 * modality id all go through GetModalitiesAsync, so they obey the same check.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Extensions;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    internal sealed class ClaimModalityProvider : IModalityService
    {
        /// <summary>
        /// Passed with every modality read, so a matching stamp still gets a refetch after seven
        /// days.
        /// </summary>
        private static readonly TimeSpan ModalitiesCacheExpiryDuration = TimeSpan.FromDays(7);

        private readonly Lazy<ICacheService2> cacheStore;
        private readonly Lazy<IDeviceService> settingsStore;
        private readonly Lazy<IStorageService> sharedPreferenceManager;
        /// <summary>
        /// Supplies the classification, product type and membership id used for both the API calls
        /// and the stamp.
        /// </summary>
        private readonly Lazy<IMembershipSession> sharedSettingsStore;
        private readonly Lazy<IClaimApi> claimApi;

        public ClaimModalityProvider(
            Lazy<ICacheService2> cacheStore,
            Lazy<IStorageService> sharedPreferenceManager,
            Lazy<IMembershipSession> sharedSettingsStore,
            Lazy<IDeviceService> settingsStore,
            Lazy<IClaimApi> claimApi)
        {
            this.cacheStore = cacheStore;
            this.settingsStore = settingsStore;
            this.sharedPreferenceManager = sharedPreferenceManager;
            this.sharedSettingsStore = sharedSettingsStore;
            this.claimApi = claimApi;
        }

        public async Task<IEnumerable<ClaimForm>> GetModalitiesAsync()
        {
            // Runs before the read so that an entry built for another app version or member
            // profile is not returned.
            if (!await this.GetModelityResponseCacheValiditAsync())
            {
                await this.cacheStore.Value.SetExpiredAsync(new[] { CachingKeys.ModalitiesKey });
            }

            // GetRemoteModalitiesAsync is handed over as the loader for this key.
            var cachedData = await this.cacheStore.Value.GetAsync(
                CachingKeys.ModalitiesKey,
                this.GetRemoteModalitiesAsync,
                ModalitiesCacheExpiryDuration);

            return cachedData;
        }

        /// <summary>
        /// Returns null for a null id, for a null modality list, or when no entry has the id; -1
        /// matches the entry added for overseas students.
        /// </summary>
        public async Task<ClaimFormType?> GetClaimFormTypeAsync(int? modalityId)
        {
            if (modalityId == null)
            {
                return null;
            }

            var modalities = await this.GetModalitiesAsync();

            var modality = modalities?.FirstOrDefault(x => x != null && x.ModalityId == modalityId);

            return modality?.FormType;
        }

        public async Task<string> GetModalityTitleByIdAsync(int? modalityId)
        {
            if (modalityId == null)
            {
                return null;
            }

            var modalities = await this.GetModalitiesAsync();

            var modality = modalities?.FirstOrDefault(x => x != null && x.ModalityId == modalityId);

            return modality?.Name;
        }

        /// <summary>
        /// Unlike modalities, this skips the stamp check and passes no expiry.
        /// </summary>
        public Task<CoPaymentSummary> GetCoPaymentAsync()
        {
            return this.cacheStore.Value.GetAsync(CachingKeys.CoPaymentKey, this.GetRemoteCoPaymentAsync);
        }

        /// <summary>
        /// Reads the stamp written by GetRemoteModalitiesAsync. A missing stamp, or one that does
        /// not split into exactly three parts (for example one with a fourth ';'), counts as
        /// invalid. The stored enum names are compared with the current ones by exact string
        /// equality.
        /// </summary>
        private async Task<bool> GetModelityResponseCacheValiditAsync()
        {
            var versions = await this.sharedPreferenceManager.Value.GetStringAsync(SharedPreferencesKeys.CachedInformationKey);

            if (string.IsNullOrEmpty(versions))
            {
                return false;
            }

            var info = versions.Split(';');
            if (info.Length != 3)
            {
                return false;
            }

            var cachedStoredAppVersion = info[0];
            var cachedStoredCustomerClassification = info[1];
            var cachedStoredProductType = info[2];

            var areEqual = cachedStoredAppVersion == this.settingsStore.Value.AppVersion &&
                           (cachedStoredCustomerClassification != null &&
                            cachedStoredCustomerClassification.Equals(Enum.GetName(typeof(CustomerClassification), this.sharedSettingsStore.Value.Classification))) &&
                           (cachedStoredProductType?.Equals(Enum.GetName(typeof(ProductType), this.sharedSettingsStore.Value.GetProductType())) == true);

            return areEqual;
        }

        private async Task<IEnumerable<ClaimForm>> GetRemoteModalitiesAsync()
        {
            var classification = this.sharedSettingsStore.Value.Classification;
            var productType = this.sharedSettingsStore.Value.GetProductType();

            var modalitiesArray = await this.claimApi.Value.GetModalitiesAsync(classification, productType, CancellationToken.None);

            // Returning here also skips saving the stamp, so the next read finds it invalid or
            // stale and expires the entry again.
            if (modalitiesArray == null || modalitiesArray.Length == 0)
            {
                return null;
            }

            var modalitiesList = modalitiesArray.ToList();

            var otherOshc = AppResources.OshcOtherClaimName;
            var otherOshcDescription = AppResources.OshcOtherClaimDescription;

            // Overseas students get one extra "other" entry built from resource strings. Its
            // ModalityId of -1 keeps it apart from ids taken from the response.
            if (classification == CustomerClassification.OverseasStudent)
            {
                modalitiesList.Add(new ClaimForm
                {
                    FormType = ClaimFormType.Other,
                    DescriptionHtml = otherOshcDescription,
                    DisplayOrder = 1,
                    HasCriteria = true,
                    ModalityId = -1,
                    Name = otherOshc,
                    WebClaim = false,
                });
            }

            // Written in the same order that GetModelityResponseCacheValiditAsync splits and
            // compares it.
            var modalityState = string.Join(
                ";",
                this.settingsStore.Value.AppVersion,
                Enum.GetName(typeof(CustomerClassification), classification),
                Enum.GetName(typeof(ProductType), productType));

            await this.sharedPreferenceManager.Value.SaveStringAsync(SharedPreferencesKeys.CachedInformationKey, modalityState);

            return modalitiesList;
        }

        private async Task<CoPaymentSummary> GetRemoteCoPaymentAsync()
        {
            var membershipId = this.sharedSettingsStore.Value.MembershipId;

            // With no membership id there is nothing to ask for, so null goes back to the cache
            // instead of calling the API.
            if (membershipId is null)
            {
                return null;
            }

            var response = await this.claimApi.Value.RequestCoPaymentAsync(membershipId.Value, CancellationToken.None);

            return response;
        }
    }
}
