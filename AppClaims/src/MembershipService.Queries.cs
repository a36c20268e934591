/*
 * Answers membership-session queries from the currently loaded Membership: customer classification
 * and its analytics label, the people a user may claim for, product option IDs, product sheet
 * links and a flag-style product type. Every read null-propagates through Membership, so an
 * unloaded session yields empty, null or default answers instead of throwing. ClearAsync resets
 * the shared cancellation source and every cache, and RenewCancellationToken later recreates the
 * source on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public sealed partial class MembershipService : IMembershipSession, IDisposable
    {
        /// <inheritdoc cref="IMembershipSession" />
        public string ProductSubCategoryAnalyticsValue
        {
            get
            {
                // The label is the enum name lowercased, so Retail gives "domestic" and
                // OverseasStudent gives "oshc".
                if (Classification == CustomerClassification.Retail)
                {
                    return AnalyticsCoverSubCategory.Domestic.ToString().ToLower();
                }

                if (Classification == CustomerClassification.OverseasStudent)
                {
                    return AnalyticsCoverSubCategory.Oshc.ToString().ToLower();
                }

                if (Classification == CustomerClassification.OverseasVisitor)
                {
                    return AnalyticsCoverSubCategory.Ovc.ToString().ToLower();
                }

                return string.Empty;
            }
        }

        /// <inheritdoc cref="IMembershipSession" />
        public CustomerClassification Classification
        {
            get
            {
                // OSHC membership is checked before overseas cover, so a member matching both is
                // classed as an overseas student.
                if (IsOshcMember)
                {
                    return CustomerClassification.OverseasStudent;
                }

                // Comparing with true treats a null Membership or Cover the same as non-overseas
                // cover, which falls through to Retail.
                if (Membership?.Cover?.IsOverseasCover() == true)
                {
                    return CustomerClassification.OverseasVisitor;
                }

                return CustomerClassification.Retail;
            }
        }

        private Address2? FirstAddress
        {
            get
            {
                // Gives the first address whose type is exactly "Postal", or null when there is
                // none or any link in the chain is null.
                return
                    Membership?.ContactInformation?.Addresses?.FirstOrDefault(x =>
                        x.AddressType == "Postal");
            }
        }

        private bool IsAuthorisedRelation
        {
            get
            {
                return Membership?.LoggedInPerson?.Relation != null &&
                       CoveredRelationTypes.Contains(Membership.LoggedInPerson.Relation.Value);
            }
        }

        private bool IsCoveredRelation
        {
            get
            {
                return Membership?.LoggedInPerson?.Relation != null &&
                       AuthorisedRelationTypes.Contains(Membership.LoggedInPerson.Relation.Value);
            }
        }

        private PersonContact? PreferredEmail
        {
            get
            {
                return
                    Membership?.ContactInformation?.Contacts?.FirstOrDefault(x =>
                        x.ContactType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact.PersonContactType.Email);
            }
        }

        private PersonContact? PreferredMobile
        {
            get
            {
                return
                    Membership?.ContactInformation?.Contacts?.FirstOrDefault(x =>
                        x.ContactType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact.PersonContactType.Mobile);
            }
        }

        /// <inheritdoc cref="IMembershipSession" />
        public Task ClearAsync()
        {
            // Cancelling before the caches are cleared lets operations holding the old token stop
            // rather than repopulate the cleared caches; nulling the field makes
            // RenewCancellationToken build a fresh source next time.
            cancellation?.Cancel();
            cancellation?.Dispose();
            cancellation = null;

            membershipCache.Clear();
            cardsByKey.Clear();
            countCache.Clear();
            complexByKey.Clear();
            loadTasksByKey.Clear();
            // Sends a HandleHolder with a null value so that recipients registered with the
            // messenger get a message once the session is cleared.
            messenger.Value.Send(new HandleHolder(null));
            return Task.CompletedTask;
        }

        /// <inheritdoc cref="IMembershipSession" />
        public List<PersonDetails> GetPersonsCovered()
        {
            if (Membership == null)
            {
                return new List<PersonDetails>();
            }

            CoveredPerson loggedInPerson = Membership.LoggedInPerson;
            var isContributor = loggedInPerson.Relation == RelationType.Contributor;

            // A contributor gets every covered person, with the contributor sorted first; OrderBy
            // is stable, so A, B (contributor), C becomes B, A, C.
            if (isContributor)
            {
                return Membership.PersonsCovered
                    .Select(person => person.ToPersonSummary())
                    .OrderBy(member => member.PersonId == Membership.ContributorPersonId ? 0 : 1)
                    .ToList();
            }

            // Any other relation gets only the members over whom the session has claims authority.
            return MembersWithClaimsAuthorityFor;
        }

        /// <inheritdoc cref="IMembershipSession" />
        public int? GetAncillaryOptId()
        {
            var optId = Membership?.Cover?.ProductDetailsForCover?.AncillaryProduct?.OptId;

            // Returns a nullable int if parse fails.
            return string.IsNullOrEmpty(optId) || !int.TryParse(optId, out var ancillaryProductOptId)
                ? null
                : ancillaryProductOptId;
        }

        /// <inheritdoc cref="IMembershipSession" />
        public Uri? GetProductSheetPdfUri(SortOrder2 productType)
        {
            var productDetails = Membership?.Cover?.ProductDetailsForCover;
            if (productDetails == null)
            {
                return null;
            }

            // The sort-order enum selects the product: Descending picks ancillary, Ascending picks
            // hospital, and any other value returns null.
            ProductOption? prod = productType switch
            {
                SortOrder2.Descending => productDetails.AncillaryProduct,
                SortOrder2.Ascending => productDetails.HospitalProduct,
                _ => null,
            };
            if (prod == null)
            {
                return null;
            }

            // A relative or malformed PDF URL returns null.
            if (!Uri.TryCreate(prod.UrlToPdf, UriKind.Absolute, out Uri? pdfUri))
            {
                return null;
            }

            return pdfUri;
        }

        /// <inheritdoc cref="IMembershipSession" />
        public ProductType GetProductType()
        {
            var hasAncillary = Membership?.Cover?.ProductDetailsForCover?.AncillaryProduct != null;

            var isHospital = false;
            var isOnlyAmbulance = false;
            var hospitalProduct = Membership?.Cover?.ProductDetailsForCover?.HospitalProduct;
            if (hospitalProduct != null)
            {
                // A null cover level falls back to the enum's default value; only an Ambulance
                // level makes the product ambulance-only.
                if (hospitalProduct.CoverLevel.GetValueOrDefault() == CoverLevel.Ambulance)
                {
                    isOnlyAmbulance = true;
                }
                else
                {
                    isHospital = true;
                }
            }

            var productType = ProductType.Unknown;
            // Each flag is toggled at most once, and the hospital and ambulance flags come from
            // one if/else, so they never appear together; ancillary cover with an ambulance-level
            // product gives Ancillary combined with Ambulance.
            if (hasAncillary)
            {
                productType ^= ProductType.Ancillary;
            }

            if (isHospital)
            {
                productType ^= ProductType.Hospital;
            }

            if (isOnlyAmbulance)
            {
                productType ^= ProductType.Ambulance;
            }

            return productType;
        }

        /// <inheritdoc cref="IMembershipSession" />
        public ConnectedCare2? GetDomesticGpConnectedCareItem() =>
            Membership?.ConnectedCareItems?.FirstOrDefault(item =>
                item.ConnectedCareType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.ConnectedCareType.DomesticGp);

        /// <inheritdoc cref="IMembershipSession" />
        public Task<CoverType> GetCoverTypeAsync()
        {
            // Membership is read once, so the year and the organisation are passed with the
            // overseas-student flag taken from that same snapshot.
            var membership = Membership;
            var year = EnrolmentYear;
            var isOverseasStudent = membership?.Cover?.IsOverseasStudent;
            var organisation = membership?.Organisation;
            return GetMembershipStatusAsync(isOverseasStudent, year, organisation);
        }

        /// <inheritdoc cref="IDisposable" />
        public void Dispose()
        {
            // Only message registrations are released here; the cancellation source is not
            // disposed in this method.
            UnregisterMessages();
            GC.SuppressFinalize(this);
        }

        private int? GetHospitalOptId()
        {
            var optId = Membership?.Cover?.ProductDetailsForCover?
                .HospitalProduct?.OptId;
            // Parses the same way as GetAncillaryOptId, but for the hospital product.
            return string.IsNullOrEmpty(optId) || !int.TryParse(optId, out var hospitalProductOptId)
                ? null
                : hospitalProductOptId;
        }

        private CancellationToken RenewCancellationToken()
        {
            // An uncancelled source is reused, so callers share one token until ClearAsync cancels
            // it; a source that is already cancelled is disposed and replaced, so a stale token is
            // never handed out.
            if (cancellation is not null)
            {
                if (cancellation.IsCancellationRequested)
                {
                    cancellation.Dispose();
                    cancellation = null;
                }
            }

            if (cancellation is null)
            {
                cancellation = new CancellationTokenSource();
            }

            return cancellation.Token;
        }
    }
}
