/*
 * Holds the current membership's details as mostly nullable properties, plus async methods that
 * set, refresh, clear and query them. Nullable values such as MembershipId, Suffix, IsInArrears
 * and EnrolmentYear can be empty, so callers must test HasValue before use. The two person lists
 * use different element types, PersonDetails and CoveredPerson.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

namespace App.Claims
{
    public interface IMembershipSession
    {
        long? MembershipId { get; }

        int? Suffix { get; }

        string MembershipLevelAddressDetail { get; }

        string PreferredEmailDetail { get; }

        string PreferredLandlineHomePhoneDetail { get; }

        string PreferredMobilePhoneDetail { get; }

        string GreetingName { get; }

        bool? IsInArrears { get; }

        List<PersonDetails> MembersWithClaimsAuthorityFor { get; }

        List<CoveredPerson> MembersAuthorizedToClaimFor { get; }

        bool IsContributorOrPartnerWithOnlineAuthority { get; }

        bool HasOnlineAuthority { get; }

        bool IsOshcMember { get; }

        bool? IsComplexProduct { get; }

        string ContributorType { get; }

        string ProductSubCategoryAnalyticsValue { get; }

        CustomerClassification Classification { get; }

        bool IsPreStart { get; }

        SecurityPermissions Permissions { get; }

        DateTime? ServiceCutOffDate { get; }

        MembershipInfo Membership { get; }

        DigitalCard3 Card { get; }

        int? EnrolmentYear { get; }

        Task<bool> IsReadyAsync();

        List<PersonDetails> GetPersonsCovered();

        Task<bool> IsInClaimsAuthorityAsync(long personId);

        Task ClearAsync();

        int? GetAncillaryOptId();

        /// <summary>
        /// CoverType has aliased names: HighValue equals Hospital (0), and both Unknown and
        /// IndividualStandard equal Travel (6). Equality tests and switch labels therefore cannot
        /// tell aliases apart.
        /// </summary>
        Task<CoverType> GetCoverTypeAsync();

        Task SetDataAsync(MembershipInfo membership);

        Uri GetProductSheetPdfUri(SortOrder2 sheetType);

        ProductType GetProductType();

        Task<IList<PersonDetails>> GetOnlineAuthPersonsListAsync();

        Task<bool> IsInDomesticGpPilotCohortAsync();

        ConnectedCare2 GetDomesticGpConnectedCareItem();

        Task RefreshCurrentMembershipAsync();
    }
}
