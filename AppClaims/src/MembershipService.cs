/*
 * Keeps the signed-in member's membership data and derives the facts that claims screens ask for.
 * Loaded values sit in concurrent dictionaries keyed by member identity, which MembershipComparer
 * compares. The Membership, Card, EnrolmentYear and IsComplexProduct getters each start a
 * background load with Task.Run and then return whatever is already cached for
 * currentMembershipKey, so a read can return null or older data while the load is still running.
 * Most other properties are built on Membership, so reading them also starts a load. The
 * constructor subscribes to PlainWrapper messages, takes loadGate and starts
 * RegisterMessengersAsync in the background.
 */
using System.Collections.Concurrent;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims;
public sealed partial class MembershipService : IMembershipSession, IDisposable
{
    static readonly Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType[] AuthorisedRelationTypes = new[] { Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor };

    /// <summary>
    /// The contributor plus the three partner relations (Husband, Partner, Wife).
    /// </summary>
    static readonly Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType[] CoveredRelationTypes = new[] { Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor, Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Husband, Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Partner, Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Wife };

    static readonly int[] RetryDelays = new[] { 15911, 15908, 15907, 15905, 15900, 15899, 15896 };

    static readonly int[] FallbackDelays = new[] { 15924, 15920, 15904 };

    readonly Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi> membershipApi;

    readonly Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi> claimApi;

    readonly Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProductsApi> productsApi;

    readonly Lazy<ICacheService2> coverService;

    /// <summary>
    /// Starts with one free slot. The constructor takes that slot synchronously, so any later wait
    /// on this gate blocks until something releases it.
    /// </summary>
    readonly SemaphoreSlim loadGate = new(1);

    readonly Lazy<IPolicyService> personService;

    readonly Lazy<IConfigurationService> sessionService;

    readonly Lazy<IDateFormatter> cardService;

    readonly Lazy<IExceptionLogger> logService;

    readonly Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger> messenger;

    readonly int cacheLifetimeSeconds;

    /// <summary>
    /// All six caches share MembershipComparer.Instance, so two identity objects that the comparer
    /// treats as equal reach the same entry even when they are different instances.
    /// </summary>
    readonly ConcurrentDictionary<IMemberIdentity, MembershipInfo> membershipCache = new(MembershipComparer.Instance);

    readonly ConcurrentDictionary<IMemberIdentity, DigitalCard3> cardsByKey = new(MembershipComparer.Instance);

    readonly ConcurrentDictionary<IMemberIdentity, int> countCache = new(MembershipComparer.Instance);

    readonly ConcurrentDictionary<IMemberIdentity, bool> complexByKey = new(MembershipComparer.Instance);

    readonly ConcurrentDictionary<IMemberIdentity, PersonDetails[]> membersByKey = new(MembershipComparer.Instance);

    readonly ConcurrentDictionary<IMemberIdentity, Task> loadTasksByKey = new(MembershipComparer.Instance);

    DateTime lastRefreshed = DateTime.MinValue;

    IMemberIdentity? currentMembershipKey;

    IList<ClaimCheck>? pendingItems;

    int? cachedYear;

    int refreshCount;

    CancellationTokenSource? cancellation;

    public MembershipService(Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi> membershipApi, Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi> claimApi, Lazy<ICacheService2> coverService, Lazy<IPolicyService> personService, Lazy<IConfigurationService> sessionService, Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProductsApi> productsApi, Lazy<IDateFormatter> cardService, Lazy<IExceptionLogger> logService, Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger> messenger)
    {
        cacheLifetimeSeconds = 30;
        this.membershipApi = membershipApi;
        this.claimApi = claimApi;
        this.coverService = coverService;
        this.personService = personService;
        this.sessionService = sessionService;
        this.productsApi = productsApi;
        this.cardService = cardService;
        this.logService = logService;
        this.messenger = messenger;
        // Both lambda arguments are ignored, so any PlainWrapper sent through this messenger
        // triggers HandleDataClear, whatever its contents.
        this.messenger.Value.Register<PlainWrapper>(this, (_, _) => HandleDataClear());
        // The count is still one at this point, so Wait returns at once and leaves the gate at
        // zero.
        loadGate.Wait();
        // Registration runs on the thread pool and the task is passed to ObserveExceptions with
        // the logger rather than awaited, so the constructor returns before registration finishes.
        TaskExtensions.ObserveExceptions(Task.Run(RegisterMessengersAsync), this.logService);
    }

    ~MembershipService()
    {
        // Runs only when the garbage collector finalizes the instance. Dispose is the
        // deterministic path.
        UnregisterMessages();
    }

    public MembershipInfo? Membership
    {
        get
        {
            // Every read queues another refresh that is not awaited, so the value below is
            // whatever was cached before that refresh. Right after the key is set, the first read
            // returns null.
            TaskExtensions.ObserveExceptions(Task.Run(async () => await RefreshAsync()), logService);

            if (currentMembershipKey is not null && membershipCache.TryGetValue(currentMembershipKey, out MembershipInfo? membership))
            {
                return membership;
            }

            return null;
        }
    }

    public DigitalCard3? Card
    {
        get
        {
            // Same read-through pattern as Membership, but it goes through RefreshAsync2 and reads
            // the card cache.
            TaskExtensions.ObserveExceptions(Task.Run(async () => await RefreshAsync2()), logService);

            if (currentMembershipKey is not null && cardsByKey.TryGetValue(currentMembershipKey, out var card))
            {
                return card;
            }

            return null;
        }
    }

    public int? EnrolmentYear
    {
        get
        {
            // ReloadAsync feeds countCache, which this property reads as the enrolment year.
            TaskExtensions.ObserveExceptions(Task.Run(async () => await ReloadAsync()), logService);

            if (currentMembershipKey is not null && countCache.TryGetValue(currentMembershipKey, out var enrolmentYear))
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
            // Null means nothing is cached yet. It does not mean the product is simple.
            TaskExtensions.ObserveExceptions(Task.Run(async () => await SyncAsync()), logService);

            if (currentMembershipKey is not null && complexByKey.TryGetValue(currentMembershipKey, out var isComplex))
            {
                return isComplex;
            }

            return null;
        }
    }

    public long? MembershipId => Membership?.MembershipId;

    public int? Suffix => Membership?.MembershipSuffix;

    public string? PreferredEmailDetail => PreferredEmail?.Detail;

    /// <summary>
    /// Compares against local time from DateTime.Now. It returns false when there is no membership,
    /// no cover or no start date.
    /// </summary>
    public bool IsPreStart => Membership?.Cover?.StartDate is { } startDate && DateTime.Now < startDate;

    public DateTime? ServiceCutOffDate => Membership?.CutOffDate;

    /// <summary>
    /// Picks the first contact that is both a home landline and marked preferred. It returns null
    /// if none matches or if any link in the chain is null.
    /// </summary>
    public string? PreferredLandlineHomePhoneDetail => Membership?.ContactInformation?.Contacts?.FirstOrDefault(p => p is { ContactType: Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact.PersonContactType.LandlineHome, IsPreferred: true })?.Detail;

    public string? PreferredMobilePhoneDetail => PreferredMobile?.Detail;

    public string? GreetingName => Membership?.LoggedInPerson?.GreetingName;

    /// <summary>
    /// Falls back to SecurityPermissions.None when no membership is cached, so callers never get
    /// null.
    /// </summary>
    public Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.SecurityPermissions Permissions => Membership?.Permissions ?? Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.SecurityPermissions.None;

    public bool? IsInArrears => Membership?.IsInArrears;

    public string? MembershipLevelAddressDetail => FirstAddress is { } address ? AddressExtensions.FormatAddress(address) : null;

    /// <summary>
    /// Each reference to Membership below is a separate getter call and starts its own background
    /// refresh.
    /// </summary>
    public bool IsContributorOrPartnerWithOnlineAuthority
    {
        get
        {
            // This pattern also requires OnlineAuthority to have a value. A contributor whose
            // OnlineAuthority is null therefore returns false here, before the contributor check
            // below.
            if (Membership is not { LoggedInPerson: { OnlineAuthority: { } onlineAuthority } })
            {
                return false;
            }

            if (Membership.LoggedInPerson.Relation is not { } loggedInUserRelation)
            {
                return false;
            }

            if (loggedInUserRelation is Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor)
            {
                return true;
            }

            // Partner, Wife and Husband need OnlineAuthority to be true. Any other relation falls
            // through to false.
            if (onlineAuthority && loggedInUserRelation is Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Partner or Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Wife or Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Husband)
            {
                return true;
            }

            return false;
        }
    }

    public bool HasOnlineAuthority
    {
        get
        {
            if (Membership == null)
            {
                return false;
            }

            // Unlike IsContributorOrPartnerWithOnlineAuthority, a contributor returns true here
            // even when OnlineAuthority is null.
            if (Membership?.LoggedInPerson?.Relation == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor)
            {
                return true;
            }

            // A null OnlineAuthority counts as false through GetValueOrDefault.
            return Membership?.LoggedInPerson is not null && Membership!.LoggedInPerson.OnlineAuthority.GetValueOrDefault();
        }
    }

    public List<PersonDetails> MembersWithClaimsAuthorityFor
    {
        get
        {
            // Reads membershipCache directly rather than through Membership, so this getter does
            // not start a refresh.
            if (currentMembershipKey is not { } scopeId || membershipCache.TryGetValue(scopeId, out var cachedMembership) is false)
            {
                return new List<PersonDetails>();
            }

            var loggedInPerson = cachedMembership.LoggedInPerson;

            // The logged-in person always comes first, before any filtering.
            var membershipList = new List<PersonDetails>
            {
                loggedInPerson.ToPersonSummary(),
            };

            var isLoggedInPersonContributor = loggedInPerson.Relation == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor;
            // Dependents are added only when they have hospital, overseas hospital or
            // comprehensive cover. Extras-only dependents are left out.
            if (loggedInPerson.OnlineAuthority == true || isLoggedInPersonContributor)
            {
                var membersWithClaimsAuthorityFor = cachedMembership.PersonsCovered
                    .Where(member => member is
                    {
                        Relation: Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Dependent,
                        NetworkLevelOfCover: Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.NetworkLevelOfCover.Hospital
                            or Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.NetworkLevelOfCover.OverseasHospital
                            or Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.NetworkLevelOfCover.Comprehensive
                    })
                    .ToArray();

                membershipList.AddRange(membersWithClaimsAuthorityFor.Select(member => member.ToPersonSummary()));
            }

            // Only contributors also get the separately cached non-contributor members for this
            // key.
            if (isLoggedInPersonContributor && membersByKey.TryGetValue(scopeId, out var cachedNonContributorMembers))
            {
                membershipList.AddRange(cachedNonContributorMembers);
            }

            var loggedInId = loggedInPerson.PersonId;

            // Distinct relies on PersonDetails equality to drop people added by both sources.
            // OrderBy is stable, so people with equal sort keys keep their insertion order.
            return membershipList
                .Distinct()
                .OrderBy(new MembershipFilter { Owner = this, MembershipNumber = loggedInId }.CountForMembership)
                .ToList();
        }
    }

    public List<CoveredPerson> MembersAuthorizedToClaimFor
    {
        get
        {
            if (Membership == null)
            {
                return new List<CoveredPerson>();
            }

            // For a non-contributor, a null OnlineAuthority is handled apart from false. Only the
            // first non-contributor covered person is returned.
            if (Membership.LoggedInPerson.OnlineAuthority is null
                && Membership.LoggedInPerson.Relation != Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor)
            {
                // First throws InvalidOperationException if every covered person is a contributor.
                var loggedInUserWithoutOnlineAuthority = Membership.PersonsCovered.First(person => person.Relation != Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor);
                return new List<CoveredPerson> { loggedInUserWithoutOnlineAuthority };
            }

            if (Membership.LoggedInPerson.Relation == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor
                || Membership.LoggedInPerson.OnlineAuthority == true)
            {
                // Union drops duplicates and keeps the order in which people are first met. People
                // with OnlineAuthority true come first, then any others with a non-empty
                // NetworkOptionFundingLevel, ordered by MembershipClass.
                return Membership.PersonsCovered.Where(person => person.OnlineAuthority == true)
                    .Union(Membership.PersonsCovered.Where(person => person.NetworkOptionFundingLevel is { Length: > 0 }).OrderBy(person => person.MembershipClass))
                    .ToList();
            }

            // Reached only by a non-contributor whose OnlineAuthority is false. Like the null
            // case, it returns the first non-contributor covered person and throws if there is
            // none.
            var loggedincovered = Membership.PersonsCovered.First(person => person.Relation != Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor);

            return new List<CoveredPerson> { loggedincovered };
        }
    }

    /// <summary>
    /// False when there is no membership or no cover.
    /// </summary>
    public bool IsOshcMember => Membership?.Cover?.IsOverseasStudent ?? false;

    /// <summary>
    /// A contributor gives "contributor". Otherwise a covered relation gives "noncontributor", an
    /// authorised one gives "dependent", and anything else, including no membership, gives an empty
    /// string. The covered check is tested first, so it wins when both are true.
    /// </summary>
    public string ContributorType => Membership?.LoggedInPerson?.Relation switch
    {
        Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.RelationType.Contributor => RelationCategory.Contributor.ToString().ToLower(),
        _ => (IsCoveredRelation, IsAuthorisedRelation) switch
        {
            (true, _) => RelationCategory.NonContributor.ToString().ToLower(),
            (_, true) => RelationCategory.Dependent.ToString().ToLower(),
            _ => string.Empty,
        },
    };
}
