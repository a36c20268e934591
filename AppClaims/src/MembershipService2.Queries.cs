/*
 * Answers read-only questions about the current membership: how to label the logged-in person and
 * the cover for analytics, who is covered or holds claims authority, and which products and
 * product-sheet links apply. Async queries first await IsReadyAsync, which keeps one
 * initialisation task per membership identifier in loadTasks and awaits that stored task.
 * ClearAsync cancels pending work, empties the caches and loadTasks, and broadcasts a null
 * membership, so the next readiness check initialises again. SetDataAsync and
 * RefreshCurrentMembershipAsync call InitialiseAsync directly instead of going through loadTasks.
 * Many members return null, empty or false when no membership is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.Extensions;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.GarvaRel.Core.Shared.Constants;
using Bravavel.Mobile.GarvaRel.Droid.Features.ServiceLocator;

namespace App.Claims
{
    internal sealed partial class MembershipService2 : IDisposable
    {
        public string ContributorType
        {
            get
            {
                // With no loaded membership or no relation, the result is an empty string.
                RelationType? currentPersonRelationship = Membership?.LoggedInPerson?.Relation;
                RelationType contributorRelationship = RelationType.Contributor;

                if (currentPersonRelationship.HasValue)
                {
                    // The switch only assigns the value it already holds, so the check below is
                    // true exactly when the relation is Contributor.
                    switch (currentPersonRelationship)
                    {
                        case RelationType.Contributor:
                            contributorRelationship = currentPersonRelationship.Value;
                            break;
                    }

                    if (currentPersonRelationship == contributorRelationship)
                        return RelationCategory.Contributor.ToString().ToLower();

                    // Non-contributor is tested before dependent, so a relation in both
                    // OnlineRelationTypes and ClaimRelationTypes reports "noncontributor".
                    if (IsNonContributor)
                        return RelationCategory.NonContributor.ToString().ToLower();

                    if (IsDependent)
                        return RelationCategory.Dependent.ToString().ToLower();
                }

                return string.Empty;
            }
        }

        public string ProductSubCategoryAnalyticsValue
        {
            get
            {
                // Each branch lowercases the enum name. Retail gives "domestic", OverseasStudent
                // gives "oshc" and OverseasVisitor gives "ovc".
                if (Classification.Equals(CustomerClassification.Retail))
                    return AnalyticsCoverSubCategory.Domestic.ToString().ToLower();

                if (Classification.Equals(CustomerClassification.OverseasStudent))
                    return AnalyticsCoverSubCategory.Oshc.ToString().ToLower();

                if (Classification.Equals(CustomerClassification.OverseasVisitor))
                    return AnalyticsCoverSubCategory.Ovc.ToString().ToLower();

                return string.Empty;
            }
        }

        public CustomerClassification Classification
        {
            get
            {
                // Student status wins over overseas-visitor status, and anything else counts as
                // Retail.
                if (IsOshcMember)
                    return CustomerClassification.OverseasStudent;

                if (Membership?.Cover?.HasOverseasStatus() == true)
                    return CustomerClassification.OverseasVisitor;

                return CustomerClassification.Retail;
            }
        }

        /// <summary>
        /// Returns the first residential address, or null when there is no membership, no address
        /// list or no match. Null entries in the list are skipped.
        /// </summary>
        Address2 PrimaryAddress =>
            Membership?.ContactInformation?.Addresses?.FirstOrDefault(address
                => address?.AddressType == ContactInformationAddressTypes.ResidentialContactAddressType);

        bool IsNonContributor
        {
            get
            {
                // Returns false when no relation is known, and otherwise checks membership in
                // OnlineRelationTypes.
                if (Membership?.LoggedInPerson?.Relation != null)
                    return OnlineRelationTypes.Contains(Membership.LoggedInPerson.Relation.Value);

                return false;
            }
        }

        bool IsDependent
        {
            get
            {
                // Same guard as IsNonContributor, but checks ClaimRelationTypes.
                if (Membership?.LoggedInPerson?.Relation != null)
                    return ClaimRelationTypes.Contains(Membership.LoggedInPerson.Relation.Value);

                return false;
            }
        }

        /// <summary>
        /// Returns the first mobile contact, or null if there is none.
        /// </summary>
        PersonContact FirstContact =>
            Membership?.ContactInformation?.Contacts?.FirstOrDefault(contact
                => contact?.Type == ContactInformationContactTypes.MobileType);

        /// <summary>
        /// Returns the first opt-in contact, or null if there is none.
        /// </summary>
        PersonContact SecondContact =>
            Membership?.ContactInformation?.Contacts?.FirstOrDefault(contact
                => contact?.Type == ContactInformationContactTypes.OptInType);

        public async Task<bool> IsReadyAsync()
        {
            // A task is stored per membership identifier, so repeated calls await the same
            // initialisation until ClearAsync empties loadTasks. A failed initialisation surfaces
            // here as an exception rather than as false.
            await loadTasks.GetOrAdd(Membership.ToMembershipIdentifier(),
                _ => InitialiseAsync(Membership));
            return true;
        }

        public Task ClearAsync()
        {
            // Nulling the source after disposal keeps a second ClearAsync from cancelling a
            // disposed source.
            if (cancellationSource != null)
            {
                cancellationSource.Cancel();
                cancellationSource.Dispose();
                cancellationSource = null;
            }

            membershipCache.Clear();
            authorityEntries.Clear();
            counts.Clear();
            complexProductCache.Clear();
            // Clearing loadTasks forces the next IsReadyAsync to run InitialiseAsync again.
            loadTasks.Clear();
            // A null payload tells listeners that no membership is current.
            this.messenger.Value.Send(new MembershipChangedMessage2(null));

            return Task.CompletedTask;
        }

        public async Task<bool> IsInClaimsAuthorityAsync(long personId)
        {
            try
            {
                await IsReadyAsync();
                // Any failure, including a missing cache key or a failed initialisation, is
                // reported with the exception text and treated as "not in authority".
                return claimMembersCache[Membership.ToMembershipIdentifier()]
                    .Any(c => c.PersonId == personId);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.GarvaRelDataRetryMonitor
                    .DispatchMonitoringOfflineQueuingMemoryMetadata(ex.ToString());
                return false;
            }
        }

        public List<PersonDetails> GetPersonsCovered()
        {
            if (Membership is null)
            {
                return new List<PersonDetails>();
            }
            
            var loggedInUser = Membership.LoggedInPerson;
            if (
                loggedInUser is not null
                && loggedInUser.Relation == RelationType.Contributor
            )
            {
                // OrderBy is stable, so the logged-in person moves to the front and the others
                // keep their order. For example, covered ids 5, 7 and 9 with logged-in id 7 give
                // 7, 5 and 9.
                return Membership.PersonsCovered
                    .Select(x => new PersonDetails
                    {
                        PersonId = x.PersonId
                    })
                    .OrderBy(item => item.PersonId == loggedInUser.PersonId ? 0 : 1)
                    .ToList();
            }

            // People who are not contributors get only the members they hold claims authority for.
            return MembersWithClaimsAuthorityFor;
        }

        public async Task SetDataAsync(Membership2 membershipDataModel)
        {
            // Runs initialisation directly, without storing a task in loadTasks.
            await InitialiseAsync(membershipDataModel);
        }

        public int? GetAncillaryOptId()
        {
            if (Membership == null)
            {
                return null;
            }

            var optIdString = Membership.Cover?.ProductDetailsForCover?.AncillaryProduct?.OptId;

            // Missing, empty or non-integer opt ids all give null. For example, "42" gives 42 and
            // "A1" gives null.
            if (string.IsNullOrEmpty(optIdString) || !int.TryParse(optIdString, out var resultInt))
            {
                return null;
            }

            return resultInt;
        }

        public Uri GetProductSheetPdfUri(SortOrder2 coverType)
        {
            var productDetails = Membership?.Cover?.ProductDetailsForCover;
            if (productDetails == null)
            {
                return null;
            }

            ProductOption productType;
            // Only Hospital and Option2 map to a product. Any other sort order gives null.
            switch (coverType)
            {
                case SortOrder2.Hospital:
                    productType = productDetails.HospitalProduct;
                    break;
                case SortOrder2.Option2:
                    productType = productDetails.AncillaryProduct;
                    break;
                default:
                    productType = null;
                    break;
            }
            
            if (productType is null)
            {
                return null;
            }

            // Only absolute URIs are accepted. A relative or malformed UrlToPdf gives null.
            if (!Uri.TryCreate(productType.UrlToPdf, UriKind.Absolute, out Uri pdfUri))
            {
                return null;
            }

            return pdfUri;
        }

        public ProductType GetProductType()
        {
            var isAncillary = Membership?.Cover?.ProductDetailsForCover?.AncillaryProduct != null;
            var isAmbulance = false;
            var isHospital = false;

            var hospitalCoverLevel = Membership?.Cover?.ProductDetailsForCover?.HospitalProduct;
            // A hospital product at Ambulance cover level counts as ambulance, not hospital, so
            // the two flags are never set together.
            if (hospitalCoverLevel != null)
            {
                if (hospitalCoverLevel.CoverLevel == CoverLevel.Ambulance)
                {
                    isAmbulance = true;
                }
                else
                {
                    isHospital = true;
                }
            }

            // Each flag is XORed into Unknown at most once. For example, an ancillary product plus
            // an ambulance-level hospital product gives Unknown ^ Ancillary ^ Ambulance.
            var productType = ProductType.Unknown;

            if (isAncillary)
            {
                productType ^= ProductType.Ancillary;
            }

            if (isHospital)
            {
                productType ^= ProductType.Hospital;
            }

            if (isAmbulance)
            {
                productType ^= ProductType.Ambulance;
            }

            return productType;
        }

        public async Task<IList<PersonDetails>> GetOnlineAuthPersonsListAsync()
        {
            var contributors = new List<PersonDetails>();
            if (Membership is null)
            {
                return contributors;
            }

            foreach (var dependent in Membership.PersonsCovered)
            {
                // Conditions are checked left to right, so the claims-authority lookup, with its
                // readiness wait, runs only for people who fail the first two tests. A failed
                // lookup excludes the person.
                if (dependent.Relation == RelationType.Contributor ||
                    (dependent.Relation == RelationType.Dependent &&
                     Membership.Cover?.ProductDetailsForCover?.IsLetterOfAuthorityAllowed == true) ||
                    await IsInClaimsAuthorityAsync(dependent.PersonId))
                {
                    contributors.Add(new PersonDetails { PersonId = dependent.PersonId });
                }
            }

            return contributors;
        }
        
        public Task<bool> IsInDomesticGpPilotCohortAsync()
        {
            // Always completes with true, whatever the membership.
            return Task.FromResult(true);
        }
        
        public ConnectedCareStatus GetDomesticGpConnectedCareItem() 
            => Membership?.ConnectedCareItems?.FirstOrDefault(c => 
                c.Name == ConnectedCareItemsConstants.UniCareDomesticGeneralPractitioner);

        public async Task<bool> IsInEPharmacyCohortAsync()
        {
            // Waits for initialisation before checking enrolment.
            await IsReadyAsync();
            return await IsEPharmacyEnrolledAsync();
        }

        public ConnectedCareStatus GetEPharmaConnectedCareItem() 
            => Membership?.ConnectedCareItems?.FirstOrDefault(c => 
                c.Name == ConnectedCareItemsConstants.UniCareEPharmacy);

        public Task<CoverType> GetCoverTypeAsync() =>
           ResolveCoverTypeAsync(
               Membership?.Cover?.IsOverseasStudent,
               Membership?.Organisation,
               EnrolmentYear);

        public void Dispose()
        {
            // Finalisation is suppressed after DisposeCore has released resources.
            DisposeCore();
            GC.SuppressFinalize(this);
        }
        
        public async Task RefreshCurrentMembershipAsync()
        {
            // Without a loaded membership there is nothing to refresh.
            if (Membership == null)
                return;

            // Reinitialises directly with the second argument set to true, bypassing the stored
            // task in loadTasks.
            await InitialiseAsync(Membership, true);
        }
    }
}
