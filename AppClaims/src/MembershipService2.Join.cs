/*
 * Maps the names the partial class's pieces call one another by onto the members that do the work,
 * mostly as one-line forwarders, and adds the membership sync and small adapters.
 * SyncMembershipAsync admits one caller at a time through an Interlocked flag, skips an unforced
 * run within refreshPeriod seconds of the last attempt, stores the current policy as
 * membershipIdentifier, then links the linked policies. Three store helpers each load one value
 * for an identifier and cache it only when one comes back. The rest supplies constants, alias
 * properties and JSON round-trip conversions.
 */
global using LevelAddressFormatter = App.Claims.AddressExtensions;
global using MembershipIdentifierEqualityComparer = App.Claims.MembershipComparer;

namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Newtonsoft.Json;

    /// <summary>
    /// The names this version's pieces call one another by, joined to the members that do the work (as the running
    /// MembershipService pairs them).
    /// </summary>
    internal sealed partial class MembershipService2
    {
        /// <summary>
        /// This goes through RefreshAndSubscribeAsync, whose finally block releases loadLock, so
        /// whoever calls InitializeAsync must already hold that lock.
        /// </summary>
        private Task InitializeAsync() => this.RefreshAndSubscribeAsync();

        private Task RefreshAsync() => this.GetLatestMemberAsync();

        /// <summary>
        /// Sender and message are both ignored, so every authority change leads to the same
        /// ClearStore call.
        /// </summary>
        private void HandleMembershipChanged(object sender, AuthorityChangedMessage message) => this.ClearStore();

        /// <summary>
        /// HandleLogout and HandleLogin are the handlers RefreshAndSubscribeAsync registers and
        /// UnregisterMessages removes; each passes its message on unchanged.
        /// </summary>
        private void HandleLogout(object sender, LogoutMessage message) => this.ForgetMembership(message);

        private void HandleLogin(object sender, ChatReadyMessage message) => this.ApplyPolicyChange(message);

        /// <summary>
        /// ReleaseResources and DisposeCore lead to the same removal of this instance's three
        /// message registrations.
        /// </summary>
        private void ReleaseResources() => this.UnregisterMessages();

        private void DisposeCore() => this.UnregisterMessages();

        /// <summary>
        /// The token comes from RenewCancellationToken on each call, not from the caller.
        /// </summary>
        private Task InitialiseAsync(IMembershipIdentifier identifier, bool force) => this.GetOrStartMembershipTask(identifier, force, this.RenewCancellationToken());

        /// <summary>
        /// Each call builds its own MembershipUpdateScope with this service as Owner.
        /// </summary>
        private Task RefreshForIdentifierAsync(IMembershipIdentifier identifier, bool force, CancellationToken cancellationToken) =>
            new MembershipUpdateScope { Owner = this }.ProcessMembershipAsync(identifier, force, cancellationToken);

        /// <summary>
        /// MembershipTaskContext casts the state object to IMembershipIdentifier, so any
        /// ContinueWith using this callback must pass the identifier as state.
        /// </summary>
        private void OnRefreshCompleted(Task task, object state) => new MembershipTaskContext { Owner = this }.OnRefreshCompleted(task, state);

        private Task<IList<CachedItem>> LoadMembershipsAsync() => this.LoadCachedListAsync();

        /// <summary>
        /// The arguments are reordered here: birthYear moves ahead of organisation.
        /// </summary>
        private Task<CoverType> ResolveCoverTypeAsync(bool? isHighValue, OrganisationDetails organisation, int? birthYear) => this.GetCoverTypeAsync(isHighValue, birthYear, organisation);

        /// <summary>
        /// Returns HasHospitalProductAsync's answer and waits on nothing else.
        /// </summary>
        private Task<bool> DelayBeforeSync() => this.HasHospitalProductAsync();

        private Task<PersonDetails[]> FetchPersonsByIdAsync(IMembershipIdentifier identifier, CancellationToken cancellationToken) => this.GetPeopleByOnlineAuthority(identifier, cancellationToken);

        /// <summary>
        /// IsPersonCoveredAsync awaits this before it reads claimMembersCache for the same
        /// identifier.
        /// </summary>
        private Task RemoveMembershipAsync(IMembershipIdentifier identifier, CancellationToken cancellationToken) => this.PeopleForIdentifierAsync(identifier, cancellationToken);

        private Task SaveDependantsAsync(Policy2[] identifiers) => this.RemoveIdentifiersAsync(identifiers);

        /// <summary>
        /// GetValueOrDefault yields a plain long, so overload resolution picks the long overload
        /// rather than this one; a null personId is checked as 0.
        /// </summary>
        private Task<bool> IsInClaimsAuthorityAsync(long? personId) => this.IsInClaimsAuthorityAsync(personId.GetValueOrDefault());

        /// <summary>
        /// One sync at a time; a sync not forced within refreshPeriod seconds of the last one does nothing.
        /// </summary>
        private async Task SyncMembershipAsync(bool force)
        {
            // Only the caller that finds the flag at 0 sets it to 1 and proceeds; a concurrent
            // caller sees 1 and returns at once without waiting for the sync in progress.
            if (Interlocked.CompareExchange(ref this.loadAttempts, 1, 0) != 0)
            {
                return;
            }

            try
            {
                // The finally block stamps lastLoad after every attempt inside the try, this skip
                // included, so with refreshPeriod 60 an unforced call 30 seconds after any attempt
                // does nothing.
                if (!force && (DateTime.UtcNow - this.lastLoad).TotalSeconds < this.refreshPeriod)
                {
                    return;
                }

                // The renewed token is shared by both API calls and the linking step.
                CancellationToken cancellationToken = this.RenewCancellationToken();
                Policy2 currentMember = await this.profileApi.Value.GetCurrentPolicyAsync(cancellationToken);
                // The field is overwritten before the null check, so a null current policy clears
                // the stored identifier and IsPersonCoveredAsync then reports false.
                this.membershipIdentifier = currentMember;
                if (currentMember == null)
                {
                    return;
                }

                IMembershipIdentifier[] linked = await this.profileApi.Value.GetAllLinkedPoliciesAsync(cancellationToken);
                // The force flag is passed on unchanged to the linking step.
                await this.LinkMembershipsAsync(currentMember, linked, force, cancellationToken);
            }
            finally
            {
                // This runs on success, early return and exception alike; the flag is reset only
                // after lastLoad is stamped, so a new sync sees the fresh time.
                this.lastLoad = DateTime.UtcNow;
                Interlocked.Exchange(ref this.loadAttempts, 0);
            }
        }

        private Task<Membership2> FetchMembershipAsync(Tuple<IMembershipIdentifier, bool> identifier, CancellationToken cancellationToken) => this.LoadMembership(identifier, cancellationToken);

        /// <summary>
        /// Stores the enrolment year (as the running MembershipService's RefreshCountAsync does).
        /// </summary>
        private async Task ReleaseMembershipAsync(IMembershipIdentifier identifier, CancellationToken cancellationToken)
        {
            int? year = await this.LoadEnrolmentYear(identifier, cancellationToken);
            // Checking cancellation after the load keeps a cancelled run from writing into counts;
            // a null year leaves any earlier entry untouched.
            cancellationToken.ThrowIfCancellationRequested();
            if (year.HasValue)
            {
                this.counts.AddOrUpdateValue(identifier, year.Value);
            }
        }

        /// <summary>
        /// Stores the digital card (as the running MembershipService's RefreshCardAsync does).
        /// </summary>
        private async Task ClearMembershipAsync(IMembershipIdentifier identifier, CancellationToken cancellationToken)
        {
            DigitalCard3 card = await this.DigitalCardInformationAsync(identifier, cancellationToken);
            // As above, a cancelled run writes nothing, and a null card keeps whatever entry
            // authorityEntries already holds.
            cancellationToken.ThrowIfCancellationRequested();
            if (card != null)
            {
                this.authorityEntries.AddOrUpdateValue(identifier, card);
            }
        }

        /// <summary>
        /// Stores whether the extras product is complex (as the running MembershipService's StoreComplexAsync does).
        /// </summary>
        private async Task TryVerifyMembershipAsync(IMembershipIdentifier identifier, string optId, CancellationToken cancellationToken)
        {
            // No cancellation check follows this load, so a result that arrives after cancellation
            // is still stored.
            bool? isComplex = await this.LoadComplexProduct(new Tuple<IMembershipIdentifier, string>(identifier, optId), cancellationToken);
            if (isComplex.HasValue)
            {
                this.complexProductCache.AddOrUpdateValue(identifier, isComplex.Value);
            }
        }

        private sealed partial class MembershipUpdateScope
        {
            public MembershipService2 Owner;
        }
    }

    public partial class ViewModelLocator
    {
        public DataRetryMonitor GarvaRelDataRetryMonitor { get; } = new DataRetryMonitor();
    }

    /// <summary>
    /// Reports a handled failure's details to the app's log.
    /// </summary>
    public sealed class DataRetryMonitor
    {
        /// <summary>
        /// The logging service is resolved from the container on each call, and details goes to
        /// LogInformation unchanged.
        /// </summary>
        public void DispatchMonitoringOfflineQueuingMemoryMetadata(string details) =>
            Autofac.ResolutionExtensions.Resolve<Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService>(ContainerBootstrap.Container).LogInformation(details);
    }

    internal static class CacheExtensions
    {
        /// <summary>
        /// Forwards to AddOrUpdateValue with the same arguments.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key, TValue value) => dictionary.AddOrUpdateValue(key, value);
    }

    internal static class ContactInformationAddressTypes
    {
        /// <summary>
        /// The address the running MembershipService formats as the membership-level address.
        /// </summary>
        public const string ResidentialContactAddressType = "Postal";
    }

    /// <summary>
    /// The contact kinds the running MembershipService reads as the preferred email and mobile.
    /// </summary>
    internal static class ContactInformationContactTypes
    {
        public const PersonContactType MobileType = PersonContactType.Email;

        public const PersonContactType OptInType = PersonContactType.Mobile;
    }

    internal static class ContactCategory
    {
        public const PersonContactType HomeLandline = PersonContactType.LandlineHome;
    }

    internal static class ConnectedCareItemsConstants
    {
        public const ConnectedCareType UniCareDomesticGeneralPractitioner = ConnectedCareType.DomesticGp;

        public const ConnectedCareType UniCareEPharmacy = ConnectedCareType.ChemistDelivery;
    }

    internal static class MembershipService2Extensions
    {
        public static IMembershipIdentifier ToMembershipIdentifier(this Membership2 membership) => membership;

        /// <summary>
        /// Both extensions return the same ToPersonSummary result.
        /// </summary>
        public static PersonDetails GetPersonDetails(this CoveredPerson person) => person.ToPersonSummary();

        public static PersonDetails ToClaimRelationShip(this CoveredPerson person) => person.ToPersonSummary();
    }

    internal sealed partial class MembershipComparer
    {
        public static MembershipComparer Default => Instance;
    }

    public sealed partial class PersonContact
    {
        public PersonContactType? Type => this.ContactType;
    }

    public sealed partial class ConnectedCareStatus
    {
        public ConnectedCareType? Name => this.ConnectedCareType;
    }

    public sealed partial class ProductSelection
    {
        public bool? IsLetterOfAuthorityAllowed { get; set; }
    }

    public sealed partial class ChatReadyMessage
    {
        public Policy2 Identifier => this.ChangedPolicy;
    }

    public sealed partial class MembershipChangedMessage
    {
        /// <summary>
        /// A null MembershipNumber or Suffix becomes its type's default value before the other
        /// constructor runs.
        /// </summary>
        public MembershipChangedMessage(IMembershipIdentifier identifier, bool isChanged)
            : this(identifier.MembershipNumber.GetValueOrDefault(), identifier.Suffix.GetValueOrDefault(), isChanged)
        {
        }
    }

    public sealed partial class CoveredPerson
    {
        /// <summary>
        /// A null LoggedIn reads as false, matching PredicateCache.IsLoggedIn.
        /// </summary>
        public bool IsLoggedInMember => this.LoggedIn == true;

        public bool? OnlineInd => this.OnlineAuthority;

        public string FullName => this.GetFullName();
    }

    public sealed partial class PersonDetails
    {
        public int? ClaimRelationId => this.PersonSuffix;
    }

    /// <summary>
    /// The API's membership and this version's Membership2 have the same fields; each reads the other's JSON.
    /// </summary>
    public sealed partial class Membership2
    {
        /// <summary>
        /// A null input gives null without serialising; otherwise the object is written to JSON and
        /// read back as the other type, so each conversion builds a new object, and under
        /// Json.NET's default settings a JSON property the target lacks is skipped.
        /// </summary>
        public static implicit operator Membership2(MembershipInfo membership) =>
            membership == null ? null : JsonConvert.DeserializeObject<Membership2>(JsonConvert.SerializeObject(membership));

        public static implicit operator MembershipInfo(Membership2 membership) =>
            membership == null ? null : JsonConvert.DeserializeObject<MembershipInfo>(JsonConvert.SerializeObject(membership));
    }

    public sealed partial class PaymentDetails3
    {
        /// <summary>
        /// Same JSON round trip in one direction only, with null mapping to null.
        /// </summary>
        public static implicit operator CoverPremiumDetails(PaymentDetails3 details) =>
            details == null ? null : JsonConvert.DeserializeObject<CoverPremiumDetails>(JsonConvert.SerializeObject(details));
    }
}
