/*
 * Serves claim modalities and the member's co-payment through a cache service, with the claim API
 * as the loader. The cached modality list is tied to a fingerprint kept in the secure key store:
 * app version, customer classification and product type, joined by ";". GetModalitiesAsync checks
 * that fingerprint first and marks the cache entry expired on any mismatch, then asks the cache
 * for the list, passing the API loader as the factory. The loader writes a fresh fingerprint after
 * each non-empty fetch. The two lookups by id scan that same list for the first matching modality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    internal sealed class ClaimModalityService : IClaimsLookupService
    {
        private const string ClaimModalityCachedAppVersionItemSeparator = ";";
        /// <summary>
        /// This seven-day lifetime is passed only for the modality list; the co-payment request
        /// passes no duration of its own.
        /// </summary>
        private static readonly TimeSpan ClaimModalityDataCacheDuration = TimeSpan.FromDays(7);

        /// <summary>
        /// Each dependency is wrapped in Lazy and is resolved on first access to Value, so building
        /// this service creates none of them.
        /// </summary>
        private readonly Lazy<ICacheService> lazyCachingService;
        private readonly Lazy<ISecureKeyStore> lazySecureKeyStore;
        private readonly Lazy<MembershipService> lazyCustomerContext;
        private readonly Lazy<IDeviceCapabilities> lazyCoreAppInformation;
        private readonly Lazy<IClaimApi> lazyClaimApi;

        public ClaimModalityService(Lazy<ICacheService> lazyCachingService, Lazy<ISecureKeyStore> lazySecureKeyStore, Lazy<MembershipService> lazyCustomerContext, Lazy<IDeviceCapabilities> lazyCoreAppInformation, Lazy<IClaimApi> lazyClaimApi)
        {
            this.lazyCachingService = lazyCachingService;
            this.lazySecureKeyStore = lazySecureKeyStore;
            this.lazyCustomerContext = lazyCustomerContext;
            this.lazyCoreAppInformation = lazyCoreAppInformation;
            this.lazyClaimApi = lazyClaimApi;
        }

        public async Task<IEnumerable<ClaimModality>> GetModalitiesAsync()
        {
            // A missing or stale fingerprint expires the entry, so the GetAsync below does not
            // return a list fetched for another app version, classification or product type.
            if (!await this.ValidateModalityCacheAsync())
            {
                await this.lazyCachingService.Value.SetExpiredAsync(new[] { Constants.ClaimModalityDataCacheKey });
            }

            return await this.lazyCachingService.Value.GetAsync<IEnumerable<ClaimModality>>(Constants.ClaimModalityDataCacheKey, GetModalitiesFromApiAsync, ClaimModalityDataCacheDuration);
        }

        public async Task<ClaimFormType?> GetClaimFormTypeAsync(int? modalityId)
        {
            bool hasModalityId = modalityId.HasValue;

            if (!hasModalityId)
            {
                // With no id there is nothing to match, so the cache and the API are not touched.
                return default(ClaimFormType?);
            }

            IEnumerable<ClaimModality> modalities = await this.GetModalitiesAsync();
            // The comparison yields a nullable bool, and testing it against true skips null
            // entries; a null list from the cache makes the result null as well.
            ClaimModality modality = modalities?.FirstOrDefault(modality => modality?.ModalityId.Equals(modalityId) == true);

            return modality?.FormType;
        }

        public async Task<string> GetModalityTitleByIdAsync(int? modalityId)
        {
            if (!modalityId.HasValue)
            {
                return default;
            }

            IEnumerable<ClaimModality> modalities = await GetModalitiesAsync();
            ClaimModality modality = modalities?.FirstOrDefault(modality => modality?.ModalityId.Equals(modalityId) == true);

            return modality?.Name;
        }

        /// <summary>
        /// No duration is given here, so the cache service's default lifetime applies to the
        /// co-payment.
        /// </summary>
        public Task<CoPayment2> GetCoPaymentAsync()
        {
            return this.lazyCachingService.Value.GetAsync<CoPayment2>(Constants.ClaimCoPaymentCacheKey, GetCoPaymentFromApiAsync);
        }

        private async Task<bool> ValidateModalityCacheAsync()
        {
            // This value is written by GetModalitiesFromApiAsync after a successful fetch.
            string cachedAppInfo = await this.lazySecureKeyStore.Value.GetStringAsync(KeyStoreKeys.ClaimModalityCachedAppInfo);
            if (string.IsNullOrEmpty(cachedAppInfo))
            {
                return false;
            }

            string[] splitCachedAppInfoItems = cachedAppInfo.Split(ClaimModalityCachedAppVersionItemSeparator);

            // A well-formed value splits into exactly three items: version, classification name,
            // product type name. Any other count is treated as invalid.
            if (splitCachedAppInfoItems.Length != 3)
            {
                return false;
            }

            var cachedAppVersion = splitCachedAppInfoItems[0];
            var cachedClaimantClassification = splitCachedAppInfoItems[1];
            var cachedClaimantProductType = splitCachedAppInfoItems[2];

            string appVersion = this.lazyCoreAppInformation.Value.AppVersion;
            // Enum.GetName returns null for a value with no defined name; the null-conditional
            // Equals below then gives false, so the cache counts as invalid.
            string customerClassificationName = Enum.GetName(typeof(CustomerClassification), this.lazyCustomerContext.Value.Classification);
            string customerProductTypeName = Enum.GetName(typeof(ProductType), this.lazyCustomerContext.Value.GetProductType());

            bool isCachedAppVersionValid = cachedAppVersion == appVersion;
            bool isCachedClaimantClassification = customerClassificationName?.Equals(cachedClaimantClassification) == true;
            bool isCachedClaimantProductType = customerProductTypeName?.Equals(cachedClaimantProductType) == true;

            bool isModalityCacheValid = isCachedAppVersionValid && isCachedClaimantClassification && isCachedClaimantProductType;

            return isModalityCacheValid;
        }

        private async Task<IEnumerable<ClaimModality>> GetModalitiesFromApiAsync()
        {
            CustomerClassification classification = this.lazyCustomerContext.Value.Classification;
            ProductType productType = this.lazyCustomerContext.Value.GetProductType();
            ClaimModality[] claimModalities = await this.lazyClaimApi.Value.GetModalitiesAsync(classification, productType, CancellationToken.None);

            // An empty or null response returns null without saving a fingerprint. The next call
            // then fails validation and expires the entry again.
            if (claimModalities == null || claimModalities.Length == 0)
            {
                return default;
            }

            List<ClaimModality> claimModalitiesList = claimModalities.ToList();

            var name = AppResources.OshcOtherClaimName;
            var descriptionHtml = AppResources.OshcOtherClaimDescription;

            // Add "Other" Claim Modality if we are ISL
            if (classification == CustomerClassification.OverseasStudent)
            {
                // For overseas students, an extra modality is appended after the API items. Its id
                // of -1 lets GetClaimFormTypeAsync(-1) resolve to ClaimFormType.Other.
                claimModalitiesList.Add(new ClaimModality()
                {
                    FormType = ClaimFormType.Other,
                    DescriptionHtml = descriptionHtml,
                    DisplayOrder = 1,
                    HasCriteria = true,
                    ModalityId = -1,
                    Name = name,
                    WebClaim = false
                });
            }

            // The fingerprint is built from the same classification and product type that were
            // sent in the request, so it describes exactly the data being returned.
            var cachedAppInfo = string.Join(ClaimModalityCachedAppVersionItemSeparator, this.lazyCoreAppInformation.Value.AppVersion, Enum.GetName(typeof(CustomerClassification), classification), Enum.GetName(typeof(ProductType), productType));
            await this.lazySecureKeyStore.Value.SaveStringAsync(KeyStoreKeys.ClaimModalityCachedAppInfo, cachedAppInfo);

            return claimModalitiesList;
        }

        private async Task<CoPayment2> GetCoPaymentFromApiAsync()
        {
            // With no membership id the API is not called, and null goes back to the cache as the
            // result.
            long? membershipId = this.lazyCustomerContext.Value.MembershipId;

            if (!membershipId.HasValue)
            {
                return null;
            }

            return await this.lazyClaimApi.Value.RequestCoPaymentAsync(membershipId.Value, CancellationToken.None);
        }
    }
}
