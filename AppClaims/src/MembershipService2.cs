/*
 * Keeps per-membership caches of membership details, card, enrolment year, complex-product flag
 * and claim members, all keyed by the current membership identifier, and exposes them through
 * read-only properties. Each of the four cache-backed getters starts a background task and returns
 * whatever is cached at that moment without awaiting it, so a caller can get null or an earlier
 * value. Most other properties derive their answers from Membership, so reading them starts a
 * refresh as well. Construction registers for authority-change messages, takes the load lock and
 * starts initialization on the thread pool.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

namespace App.Claims
{
    internal sealed partial class MembershipService2 : IDisposable
    {
        private static readonly RelationType[] OnlineRelationTypes;
        private static readonly RelationType[] ClaimRelationTypes;
        private static readonly int[] AgeLimits;
        private static readonly int[] ExemptCodes;

        private readonly int refreshPeriod;
        private readonly SemaphoreSlim loadLock = new SemaphoreSlim(1);
        /// <summary>
        /// Every cache uses MembershipIdentifierEqualityComparer.Default, so separate identifier
        /// instances that the comparer treats as equal share one entry.
        /// </summary>
        private readonly ConcurrentDictionary<IMembershipIdentifier, Membership2> membershipCache = new ConcurrentDictionary<IMembershipIdentifier, Membership2>(MembershipIdentifierEqualityComparer.Default);
        /// <summary>
        /// Read by the Card getter, so each value is the digital card for that identifier.
        /// </summary>
        private readonly ConcurrentDictionary<IMembershipIdentifier, DigitalCard3> authorityEntries = new ConcurrentDictionary<IMembershipIdentifier, DigitalCard3>(MembershipIdentifierEqualityComparer.Default);
        /// <summary>
        /// Read by EnrolmentYear, so the values here are enrolment years per identifier.
        /// </summary>
        private readonly ConcurrentDictionary<IMembershipIdentifier, int> counts = new ConcurrentDictionary<IMembershipIdentifier, int>(MembershipIdentifierEqualityComparer.Default);
        private readonly ConcurrentDictionary<IMembershipIdentifier, bool> complexProductCache = new ConcurrentDictionary<IMembershipIdentifier, bool>(MembershipIdentifierEqualityComparer.Default);
        private readonly ConcurrentDictionary<IMembershipIdentifier, PersonDetails[]> claimMembersCache = new ConcurrentDictionary<IMembershipIdentifier, PersonDetails[]>(MembershipIdentifierEqualityComparer.Default);
        private readonly ConcurrentDictionary<IMembershipIdentifier, Task> loadTasks = new ConcurrentDictionary<IMembershipIdentifier, Task>(MembershipIdentifierEqualityComparer.Default);
        private DateTime lastLoad = DateTime.MinValue;

        private readonly Lazy<IMembershipApi> membershipApi;
        private readonly Lazy<IClaimApi> claimApi;
        private readonly Lazy<ICacheService> policyApi;
        private readonly Lazy<ISharedMessenger> messenger;
        private readonly Lazy<IProductsApi> productsApi;
        private readonly Lazy<PolicyService> profileApi;
        private readonly Lazy<IRemoteConfiguration> contactApi;
        private readonly Lazy<IDateFormatter> addressApi;
        private readonly Lazy<ILoggingService> logger;

        /// <summary>
        /// Key for every cache lookup; while it is null, each cache-backed getter returns null and
        /// MembersWithClaimsAuthorityFor returns an empty list.
        /// </summary>
        private IMembershipIdentifier membershipIdentifier;
        private IList<CachedItem> exclusions;
        private int? pendingYear;
        private int loadAttempts;
        private CancellationTokenSource cancellationSource;

        public MembershipService2(
            Lazy<IMembershipApi> membershipApi, 
            Lazy<IClaimApi> claimApi,
            Lazy<ICacheService> policyApi, 
            Lazy<PolicyService> profileApi, 
            Lazy<IRemoteConfiguration> contactApi,
            Lazy<IProductsApi> productsApi,
            Lazy<IDateFormatter> addressApi,
            Lazy<ILoggingService> logger,
            Lazy<ISharedMessenger> messenger)
        {
            refreshPeriod = 30;
            this.membershipApi = membershipApi;
            this.claimApi = claimApi;
            this.policyApi = policyApi;
            this.profileApi = profileApi;
            this.contactApi = contactApi;
            this.productsApi = productsApi;
            this.addressApi = addressApi;
            this.logger = logger;
            this.messenger = messenger;

            // Reading messenger.Value here creates that dependency during construction, while the
            // other Lazy dependencies are created only when first read.
            this.messenger.Value.Register<AuthorityChangedMessage>(this, this.HandleMembershipChanged);

            // The semaphore starts with one free slot, so this Wait returns at once and the lock
            // is held before InitializeAsync starts; any other waiter on loadLock blocks until it
            // is released.
            this.loadLock.Wait();

            // Running on the thread pool lets the constructor return without waiting, and any
            // fault of the task goes to the logger.
            TaskExtensions.ObserveFaultsWithLogging(Task.Run(this.InitializeAsync), this.logger);
        }

        ~MembershipService2()
        {
            // Runs when the instance is collected, so ReleaseResources is reached even if Dispose
            // is never called.
            this.ReleaseResources();
        }

        public Membership2 Membership
        {
            get
            {
                // The refresh is fired and not awaited, so this read returns the cached entry as
                // it stands now.
                TaskExtensions.ObserveFaultsWithLogging(Task.Run(this.RefreshMembershipAsync), this.logger);

                if (this.membershipIdentifier != null && this.membershipCache.TryGetValue(this.membershipIdentifier, out var membership))
                {
                    return membership;
                }

                return null;
            }
        }

        public DigitalCard3 Card 
        {
            get
            {
                // Same pattern as Membership but starts ReloadMembershipAsync and reads the card
                // cache.
                TaskExtensions.ObserveFaultsWithLogging(Task.Run(this.ReloadMembershipAsync), this.logger);

                if (this.membershipIdentifier != null && this.authorityEntries.TryGetValue(this.membershipIdentifier, out var membershipCard))
                {
                    return membershipCard;
                }

                return null;
            }
        }

        public int? EnrolmentYear
        {
            get
            {
                // Starts SyncMembershipAsync, then reads the enrolment year from counts.
                TaskExtensions.ObserveFaultsWithLogging(Task.Run(this.SyncMembershipAsync), this.logger);

                if (this.membershipIdentifier != null && this.counts.TryGetValue(this.membershipIdentifier, out var enrolmentYear))
                {
                    return enrolmentYear;
                }

                return null;
            }
        }

        public bool? IsComplexProduct
        {
            get
            {
                // Starts ResetMembershipAsync; null means no flag is cached for the current
                // identifier yet.
                TaskExtensions.ObserveFaultsWithLogging(Task.Run(this.ResetMembershipAsync), this.logger);

                if (this.membershipIdentifier != null && this.complexProductCache.TryGetValue(this.membershipIdentifier, out var complexProduct))
                {
                    return complexProduct;
                }

                return null;
            }
        }

        /// <summary>
        /// Goes through Membership, so each read of this or the properties below also starts a
        /// background refresh.
        /// </summary>
        public long? MembershipId => this.Membership?.MembershipId;

        public int? Suffix => this.Membership?.MembershipSuffix;

        public string PreferredEmailDetail => this.FirstContact?.Detail;

        public bool IsPreStart
        {
            get
            {
                // Example: a cover start date of tomorrow gives true; no membership, cover or
                // start date gives false.
                var coverStartDate = this.Membership?.Cover?.StartDate;

                if (coverStartDate.HasValue)
                {
                    var timeNow = DateTime.Now;

                    return timeNow < this.Membership.Cover?.StartDate;
                }

                return false;
            }
        }

        public DateTime? ServiceCutOffDate => this.Membership?.CutOffDate;

        /// <summary>
        /// Null when membership, contact information or contacts are missing, or when no contact is
        /// a home landline.
        /// </summary>
        public string PreferredLandlineHomePhoneDetail => this.Membership?.ContactInformation?.Contacts?
            .FirstOrDefault(c => c.ContactType == ContactCategory.HomeLandline)?
            .Detail;

        public string PreferredMobilePhoneDetail => this.SecondContact?.Detail;

        public string GreetingName => this.Membership?.LoggedInPerson?.GreetingName;

        /// <summary>
        /// Falls back to None when no membership is cached.
        /// </summary>
        public SecurityPermissions Permissions => this.Membership?.Permissions ?? SecurityPermissions.None;

        public bool? IsInArrears => this.Membership?.IsInArrears;

        public string MembershipLevelAddressDetail
        {
            get
            {
                var address = this.PrimaryAddress;

                // Null when there is no primary address; otherwise the address goes through
                // LevelAddressFormatter.
                return address == null ? null : LevelAddressFormatter.FormatAddress(address);
            }
        }

        public bool IsContributorOrPartnerWithOnlineAuthority
        {
            get
            {
                // The comparison with true treats a null OnlineAuthority as no authority.
                if (this.Membership?.LoggedInPerson?.OnlineAuthority == true)
                {
                    var relation = this.Membership.LoggedInPerson.Relation;

                    return relation == RelationType.Contributor ||
                           relation == RelationType.Partner ||
                           relation == RelationType.Wife ||
                           relation == RelationType.Husband;
                }

                return false;
            }
        }

        public bool HasOnlineAuthority
        {
            get
            {
                if (this.Membership == null)
                {
                    return false;
                }

                // A Contributor counts as having authority even when OnlineAuthority is false or
                // null.
                if (this.Membership.LoggedInPerson?.Relation == RelationType.Contributor)
                {
                    return true;
                }

                return this.Membership.LoggedInPerson?.OnlineAuthority == true;
            }
        }

        public List<PersonDetails> MembersWithClaimsAuthorityFor
        {
            get
            {
                // The identifier is read once so both lookups use the same key; the cache is read
                // directly, so no refresh is started here.
                var identifier = this.membershipIdentifier;

                if (identifier == null ||
                    !this.membershipCache.TryGetValue(identifier, out var memberShip))
                {
                    return new List<PersonDetails>();
                }

                var loggedInPerson = memberShip.LoggedInPerson;

                var userRelationShip = new List<PersonDetails>
                {
                    loggedInPerson.ToClaimRelationShip()
                };

                var isContributor = loggedInPerson.Relation == RelationType.Contributor;

                // Contributors and people with online authority also get every covered person
                // whose OnlineAuthority is true.
                if (loggedInPerson.OnlineAuthority.GetValueOrDefault() || isContributor)
                {
                    var coverDetails = memberShip.PersonsCovered.Where(f => f.OnlineAuthority == true)
                        .ToArray();
                    userRelationShip.AddRange(coverDetails.Select(x => x.ToClaimRelationShip()));
                }

                // Only a Contributor gets the extra members held in claimMembersCache for this
                // identifier.
                if (loggedInPerson.Relation == RelationType.Contributor &&
                    this.claimMembersCache.TryGetValue(identifier, out var membersWithClaimsAuthorityFor))
                {
                    userRelationShip.AddRange(membersWithClaimsAuthorityFor);
                }

                // Distinct removes repeats that come from more than one source before the list is
                // sorted by ClaimRelationId.
                return userRelationShip
                    .Distinct()
                    .OrderBy(x => x.ClaimRelationId)
                    .ToList();
            }
        }

        public List<CoveredPerson> MembersAuthorizedToClaimFor
        {
            get
            {
                if (this.Membership == null)
                {
                    return new List<CoveredPerson>();
                }

                // Example: a Contributor with OnlineAuthority null fails HasValue and falls into
                // this branch, getting only themself, unlike HasOnlineAuthority, which returns
                // true for that person.
                if (!(this.Membership.LoggedInPerson.OnlineAuthority.HasValue &&
                      (this.Membership.LoggedInPerson.Relation == RelationType.Contributor ||
                       this.Membership.LoggedInPerson.OnlineAuthority.Value)))
                {
                    // First needs a covered person flagged as the logged-in member.
                    var loggedInPerson = this.Membership.PersonsCovered.First(x => x.IsLoggedInMember);
                    return new List<CoveredPerson> { loggedInPerson };
                }

                var eligibleClaimants = this.Membership.PersonsCovered.Where(
                        coveredPerson => coveredPerson.OnlineAuthority == true || coveredPerson.IsLoggedInMember)
                    .ToList();
                // Covered people with OnlineInd true, other than the logged-in member, sorted by
                // full name.
                var coverDetails = this.Membership.PersonsCovered
                    .Where(x => x.OnlineInd == true && x.IsLoggedInMember == false).OrderBy(x => x.FullName);
                // Union keeps the order of eligibleClaimants and appends only the coverDetails
                // people not already in it; e.g. logged-in A, B with authority and C with
                // OnlineInd only gives A, B, C.
                return eligibleClaimants.Union(coverDetails).ToList();
            }
        }

        /// <summary>
        /// False when there is no membership or cover.
        /// </summary>
        public bool IsOshcMember => this.Membership?.Cover?.IsOverseasStudent ?? false;

    }
}
