/*
 * Reads member data keyed by membership number and suffix: the people under a claims authority, a
 * digital card built from a fresh service result plus cached member details, and whether the
 * current membership holds a hospital product. Building a card relies on the membership cache and
 * the counts being filled elsewhere. ProcessMembershipAsync refreshes that cache: it fetches
 * through the policy API, stores the result and notifies listeners when a covered membership
 * changed. The small nested classes hold captured values so that their methods can serve as
 * predicates or selectors over people and cover records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

namespace App.Claims
{
    internal sealed partial class MembershipService2 : IDisposable
    {
        /// <inheritdoc />
        public async Task<PersonDetails[]> PeopleForIdentifierAsync(IMembershipIdentifier authorityLoginResult, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both parts of the identifier are required. A missing number or suffix returns null
            // without a service call, so callers must handle null as well as a result.
            if (authorityLoginResult?.MembershipNumber == null || !authorityLoginResult.Suffix.HasValue)
            {
                return null;
            }

            long integerMembershipNumber = authorityLoginResult.MembershipNumber.Value;
            int integerSuffix = authorityLoginResult.Suffix.Value;
            return await this.claimApi.Value.GetPeopleByClaimsAuthorityAsync(integerMembershipNumber, integerSuffix, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<DigitalCard3> DigitalCardInformationAsync(IMembershipIdentifier membershipIdentifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same guard as the people lookup: without both number and suffix no card is fetched
            // and null is returned.
            if (membershipIdentifier?.MembershipNumber == null || !membershipIdentifier.Suffix.HasValue)
            {
                return null;
            }

            // Service call.
            long integerMembershipNumber = membershipIdentifier.MembershipNumber.Value;
            int integerSuffix = membershipIdentifier.Suffix.Value;
            CardDetails2 digitalCard = await this.membershipApi.Value.GetDigitalCardAsync(
                integerMembershipNumber, integerSuffix, cancellationToken);

            // Checked after the network call, so a cancellation that arrives while waiting throws
            // instead of building a card.
            cancellationToken.ThrowIfCancellationRequested();

            // The card needs the cached member for cover and payment details. If this identifier
            // has not been cached yet, the fetched card is discarded and null is returned.
            if (!this.membershipCache.TryGetValue(membershipIdentifier, out var cachedMember))
            {
                return null;
            }

            // The count stays null when none is stored for this identifier. It is passed on as-is
            // to both the cover type resolution and the card.
            int? count = null;
            if (this.counts.TryGetValue(membershipIdentifier, out int cachedCount))
            {
                count = cachedCount;
            }

            bool? isOverseasStudent = cachedMember?.Cover?.IsOverseasStudent;
            PaymentDetails3 paymentDetails = cachedMember?.MembershipPaymentDetails;
            // With no payment details, or no date derived from them, formattedDate becomes an
            // empty string rather than null.
            DateTime? paymentDate = paymentDetails == null ? null : PaymentDateHelper.GetPaymentDate(paymentDetails);
            string formattedDate = paymentDate.HasValue
                ? this.addressApi.Value.FormatDate(paymentDate.Value, DateFormat2.Default)
                : string.Empty;

            CoverType coverType = await this.ResolveCoverTypeAsync(isOverseasStudent, cachedMember?.Organisation, count);
            return new DigitalCard3(digitalCard, cachedMember, coverType, count, formattedDate);
        }

        /// <inheritdoc />
        public async Task<bool> HasHospitalProductAsync()
        {
            var matcher = new IdMatcher();
            matcher.Owner = this;
            // A missing link anywhere in the membership, cover or product chain means no hospital
            // product.
            if (this.Membership?.Cover?.ProductDetailsForCover?.HospitalProduct == null)
            {
                return false;
            }

            matcher.TargetId = this.Membership.Cover.ProductDetailsForCover.HospitalProduct.RefId;
            // An empty reference id takes a different path. The answer is whether any AgeLimits
            // entry matches the opt id as an int. A membership refresh is also started in the
            // background and not awaited, so this answer does not reflect it.
            if (string.IsNullOrEmpty(matcher.TargetId))
            {
                var filter = new IntValueFilter();
                filter.TargetIntValue = this.GetOptIdAsInt();
                bool matchesLimit = AgeLimits.Any(filter.MatchesInt);
                _ = Task.Run(matcher.RefreshMembershipAsync);
                return matchesLimit;
            }

            // With a reference id, the answer is whether any loaded cached item matches it. A null
            // list counts as false.
            IList<CachedItem> cachedItems = await this.LoadMembershipsAsync();
            return cachedItems != null && cachedItems.Any(matcher.MatchesId);
        }

        private sealed partial class MembershipUpdateScope
        {
            internal async Task ProcessMembershipAsync(IMembershipIdentifier membershipIdentifier, bool force, CancellationToken cancellationToken)
            {
                // Cancellation anywhere in this block ends the method quietly through the empty
                // catch; other exceptions propagate to the caller.
                try
                {
                    // The previously cached value, or null if there is none, is read before
                    // fetching so the fresh result can be compared with it.
                    Membership2 currentMembership = CollectionExtensions.GetValueOrDefault<IMembershipIdentifier, Membership2>(
                        this.Owner.membershipCache, membershipIdentifier);

                    var request = new Tuple<IMembershipIdentifier, bool>(membershipIdentifier, force);
                    Task<Membership2> membershipTask = this.Owner.policyApi.Value.GetForPolicyAsync<Tuple<IMembershipIdentifier, bool>, Membership2>(
                        ResourceStrings.GetString(33603),
                        membershipIdentifier,
                        request,
                        this.Owner.FetchMembershipAsync,
                        cancellationToken);

                    // The fetch and ReleaseMembershipAsync run concurrently, and both must finish
                    // before the result is used. The following check catches a token cancelled
                    // during the wait.
                    await Task.WhenAll(membershipTask, this.Owner.ReleaseMembershipAsync(membershipIdentifier, cancellationToken)).ConfigureAwait(false);
                    cancellationToken.ThrowIfCancellationRequested();

                    Membership2 membership = await membershipTask;
                    // The cache is updated whether or not the value changed, but changed decides
                    // whether verification runs and whether the refresh message is sent.
                    bool changed = currentMembership != membership;
                    CacheExtensions.AddOrUpdate(this.Owner.membershipCache, membershipIdentifier, membership);

                    string optId = membership?.Cover?.ProductDetailsForCover?.AncillaryProduct?.OptId;
                    // Clearing, and verification when the membership changed, are started but not
                    // awaited. This method returns before they finish and does not observe their
                    // failures.
                    _ = Task.WhenAll(
                        this.Owner.ClearMembershipAsync(membershipIdentifier, cancellationToken),
                        changed ? this.Owner.TryVerifyMembershipAsync(membershipIdentifier, optId, cancellationToken) : Task.CompletedTask).ConfigureAwait(false);

                    // A refresh is announced only for a covered membership that differs from the
                    // cached one, and it carries the force flag through.
                    if (membership != null && membership.MembershipStatus == MembershipStatus.Covered && changed)
                    {
                        this.Owner.messenger.Value.Send(new RefreshRequestedMessage(this.Owner, force, membership));
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Holds a person so that covered people can be tested against that person's PersonId.
        /// </summary>
        private sealed class PersonMatchFilter
        {
            public PersonDetails ComparisonPerson;

            internal bool MatchesPersonId(CoveredPerson person)
            {
                return person?.PersonId == this.ComparisonPerson.PersonId;
            }
        }

        /// <summary>
        /// Captures the service, the inactive flag and a membership number so that eligibility
        /// checks and relation code lookups can be passed as delegates.
        /// </summary>
        private sealed class CapturedFilter
        {
            public MembershipService2 Service;
            public bool IncludeInactive;
            public long? MembershipNumber;

            internal bool MatchesRecord(CoveredPerson person)
            {
                return this.Service.IsEligibleForOshc(person, this.IncludeInactive);
            }

            internal int GetMatchIndex(PersonDetails person)
            {
                return this.Service.GetRelationCode(person, this.MembershipNumber);
            }
        }

        /// <summary>
        /// Captures a person number so that people can be filtered by PersonId equality.
        /// </summary>
        private sealed class ItemFilter
        {
            public long PersonNumber;

            internal bool MatchesPersonNumber(PersonDetails person)
            {
                return person.PersonId == this.PersonNumber;
            }
        }

        /// <summary>
        /// Captures the owner and a membership number so that the relation code lookup can be used
        /// as a per-person selector.
        /// </summary>
        private sealed class PersonsCoveredClosure
        {
            public MembershipService2 Owner;
            public long? MembershipNumber;

            internal int FindSuffixIndex(PersonDetails person)
            {
                return this.Owner.GetRelationCode(person, this.MembershipNumber);
            }
        }
    }
}
