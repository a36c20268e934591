/*
 * Gathers a member's card, covered people, enrolment year and product details by calling remote
 * APIs keyed on the identity's membership number and suffix. Each identity-based lookup returns
 * null, without calling out, when either part is missing. The digital card joins the fetched card
 * with cached membership and count data and an awaited cover type. Hospital eligibility either
 * checks an option id against RetryDelays while starting a background refresh, or matches the
 * product's RefId against the ultimate health cover checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public sealed partial class MembershipService : IMembershipSession, IDisposable
    {
        private sealed partial class CoverageCache
        {
            /// <summary>
            /// True only when the person's id equals TargetPersonId.
            /// </summary>
            internal bool MatchesPerson(PersonDetails person)
            {
                return person.PersonId == TargetPersonId;
            }
        }

        /// <summary>
        /// Holds the service and membership number so CountForMembership can be passed around as a
        /// one-argument delegate; Owner must be set before it is called.
        /// </summary>
        private sealed class MembershipFilter
        {
            public MembershipService Owner;
            public long? MembershipNumber;

            internal int CountForMembership(PersonDetails person)
            {
                return Owner.CountRelationPoints(person, MembershipNumber);
            }
        }

        private async Task<bool> IsHospitalProductEligibleAsync()
        {
            ProductLookupScope productScope = new ProductLookupScope();
            productScope.Service = this;
            // A missing cover, product details or hospital product makes the product ineligible.
            if (Membership?.Cover?.ProductDetailsForCover?.HospitalProduct == null)
            {
                return false;
            }

            productScope.Id = Membership.Cover.ProductDetailsForCover.HospitalProduct.RefId;
            // With no RefId, eligibility falls back to whether the hospital option id appears in
            // RetryDelays.
            if (string.IsNullOrEmpty(productScope.Id))
            {
                ClaimsScope claimsScope = new ClaimsScope();
                claimsScope.Index = GetHospitalOptId();
                bool isListed = RetryDelays.Any(claimsScope.MatchesIndex);
                // The refresh is not awaited, so the answer comes from data held before the
                // refresh completes.
                Task.Run(productScope.RefreshMembershipAsync);
                return isListed;
            }

            IList<ClaimCheck> claimChecks = await GetUltimateHealthCoverAsync();
            // A null list of checks counts as not eligible.
            return claimChecks != null && claimChecks.Any(productScope.MatchesId);
        }

        private async Task<PersonDetails[]> GetCoveredPersonsAsync(IMemberIdentity identity, CancellationToken
            cancellation)
        {
            // Both the membership number and the suffix are required to query people.
            if (identity?.MembershipNumber is null || !identity.Suffix.HasValue)
            {
                return null;
            }

            return await
                claimApi.Value.GetPeopleByClaimsAuthorityAsync(
                    identity.MembershipNumber.Value,
                    identity.Suffix.Value, cancellation);
        }

        private async Task<DigitalCard3> GetDigitalCardAsync(IMemberIdentity identity, CancellationToken
                        cancellation)
        {
            if (identity?.MembershipNumber is null || !identity.Suffix.HasValue)
            {
                return null;
            }

            CardDetails2 card = await
                membershipApi.Value.GetDigitalCardAsync(identity.MembershipNumber.Value, identity.Suffix.Value,
                    cancellation);

            // Cancellation is checked after the API call so the cache reads and the status call
            // are skipped once cancelled.
            cancellation.ThrowIfCancellationRequested();
            // If no membership is cached for this identity, the fetched card is dropped and null
            // is returned.
            if (!membershipCache.TryGetValue(identity, out MembershipInfo membership))
            {
                return null;
            }

            // The count stays null when none is cached, and that null is passed to both the status
            // lookup and the card.
            int? enrolmentCount = null;
            if (countCache.TryGetValue(identity, out int count))
            {
                enrolmentCount = count;
            }

            bool? isOverseasStudent = membership?.Cover?.IsOverseasStudent;
            DateTime? coveredUntil = membership?.MembershipPaymentDetails?.GetCoveredUntilDate();
            // A missing covered-until date becomes an empty string rather than a formatted date.
            string formattedCoveredUntil = coveredUntil != null
                ? cardService.Value.FormatDate(coveredUntil.Value,
                    DateFormat2.Short)
                : string.Empty;
            CoverType coverType =
                await GetMembershipStatusAsync(isOverseasStudent,
                    enrolmentCount, membership?.Organisation);

            DigitalCard3 digitalCard =
                new DigitalCard3(card, membership, coverType, enrolmentCount, formattedCoveredUntil);
            return digitalCard;
        }

        private async Task<int?> GetEnrolmentYearAsync(IMemberIdentity identity, CancellationToken cancellation)
        {
            if (identity?.MembershipNumber is null || !identity.Suffix.HasValue)
            {
                return null;
            }

            return await
                membershipApi.Value.GetEnrolmentYearAsync(identity.MembershipNumber.Value,
                    identity.Suffix.Value,
                    cancellation);
        }

        private async Task<bool?> IsComplexExtrasProductAsync(Tuple<IMemberIdentity, string> input, CancellationToken cancellation)
        {
            // Null when the id string in Item2 is empty or the identity lacks a membership number
            // or suffix.
            if (string.IsNullOrEmpty(input.Item2)
                || input.Item1.MembershipNumber is null
                || !input.Item1.Suffix.HasValue)
            {
                return null;
            }

            return await productsApi.Value.IsComplexExtrasProductByAncillaryprodoptidAsync(
                input.Item1.MembershipNumber.Value,
                input.Item1.Suffix.Value,
                input.Item2,
                cancellation);
        }
    }
}
