/*
 * Holds the logged-in person's contact details and communication preferences in memory and exposes
 * them as null-tolerant properties, plus flags that say whether the user still has something to
 * fill in or fix. Data arrives through a cache service whose read takes an API fetch delegate.
 * Construction takes the single semaphore slot synchronously and starts a background sync that
 * releases it, so queued operations and refreshes wait for the first load. Setters change the
 * in-memory graph and then save it to the cache in the background, and that save broadcasts
 * ContactChangedMessage. Messenger handlers reload on a refresh request and clear all state on an
 * authority change, and the cancellation source shared by saves and resets stops any work still
 * holding an earlier token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

namespace App.Claims;

internal sealed class PersonPreferences : IContactDetails, System.IDisposable
{
    /// <summary>
    /// The collaborators are Lazy, so each one is resolved at its first .Value, except the
    /// messenger, which the constructor resolves at once to register its handlers.
    /// </summary>
    private readonly Lazy<IContactApi> _contactApi;
    private readonly Lazy<IPersonApi> _personApi;
    private readonly Lazy<MembershipService> _membershipService;
    private readonly Lazy<ICacheService> _cacheService;
    private readonly Lazy<ISharedMessenger> _messenger;
    /// <summary>
    /// A single slot that serialises the initial load, refreshes, SMS updates and preference
    /// submissions.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
    /// <summary>
    /// Shared by every operation. ResetAsync and SaveContactDetailsAsync cancel it and replace it,
    /// so any call that captured the earlier token stops at its next check.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    /// <summary>
    /// Null until the first load that returns data, and again after a reset. Every contact getter
    /// below returns null in that state.
    /// </summary>
    private ContactDetails2 _contactDetails;
    private CommunicationPreferences _communicationPreferences;

    public PersonPreferences(Lazy<IContactApi> contactApi, Lazy<IPersonApi> personApi, Lazy<MembershipService> membershipService, Lazy<ICacheService> cacheService, Lazy<ISharedMessenger> messenger)
    {
        _contactApi = contactApi;
        _personApi = personApi;
        _membershipService = membershipService;
        _cacheService = cacheService;
        _messenger = messenger;
        // Both handlers are registered against this instance, which is the key Unsubscribe later
        // uses to remove them.
        _messenger.Value.Register<RefreshRequestedMessage>(this, new Action<object, RefreshRequestedMessage>(OnRefreshRequested));
        _messenger.Value.Register<AuthorityChangedMessage>(this, new Action<object, AuthorityChangedMessage>(OnAuthorityChanged));
        // The slot is taken before the background load starts. A refresh, UpdateSmsState or
        // SubmitCommsPrefAsync therefore waits until InitializeAsync releases it.
        _semaphore.Wait();
        // This task is not awaited, so the constructor returns while loading continues on the
        // thread pool.
        Task.Run(new Func<Task>(InitializeAsync)).ConfigureAwait(false);
    }

    /// <summary>
    /// Also true before any load, because both getters return null when nothing is loaded.
    /// </summary>
    public bool HasNoEmail => PrimaryEmail == null && AlternateEmail == null;

    public bool HasNoPhone => HomePhone == null && MobilePhone == null && AlternatePhone == null;

    public bool HasNoAddress => PostalAddress == null && ResidentialAddress == null && AlternateAddress == null;

    /// <summary>
    /// Examples: with no emails the result is true. With a primary email that is not marked
    /// unknown, it is false. With only an alternate email it is true, because the primary is null.
    /// </summary>
    public bool HasEmailAction => !HasNoEmail ? PrimaryEmail == null || PrimaryEmail.IsUnknown : true;

    public bool HasAddressAction
    {
        get
        {
            if (HasNoAddress)
            {
                return true;
            }

            // Missing addresses stay in the array as nulls, and the predicate treats a null as
            // needing no action.
            IEnumerable<PostalAddress2> enumerable = new PostalAddress2[]
            {
                PostalAddress,
                ResidentialAddress,
                AlternateAddress
            };
            // With online authority, a present address needs action if it is overseas, unknown or
            // unverified. Without that authority, verification is ignored. For example, a known,
            // unverified domestic address counts only when HasOnlineAuthority is true.
            Func<PostalAddress2, bool> predicate = (PostalAddress2 address) => !_membershipService.Value.HasOnlineAuthority ? (address != null && address.IsOverseasAddress) || (address?.IsUnknown ?? false) : (address != null && (address.IsOverseasAddress || address.IsUnknown || !address.IsVerified));
            return enumerable.Select(predicate).Any((bool isActionRequired) => isActionRequired);
        }
    }

    /// <summary>
    /// True when no phone exists, or when any present phone is flagged unknown. A null slot counts
    /// as false.
    /// </summary>
    public bool HasPhoneAction => HasNoPhone || new PhoneDetails[]
    {
        HomePhone,
        MobilePhone,
        AlternatePhone
    }.Any((PhoneDetails phone) => phone?.IsUnknown ?? false);

    public EmailDetails? PrimaryEmail
    {
        get
        {
            // The field is read once into a local, so the null check and the read that follows use
            // the same reference even if a reset replaces the field.
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails == null)
            {
                return null;
            }

            EmailAddressSet emailAddresses = contactDetails.EmailAddresses;
            if (emailAddresses == null)
            {
                return null;
            }

            return emailAddresses.Primary;
        }

        set
        {
            // Null and unchanged values return early, so they trigger no save. "Unchanged" is
            // decided by EmailDetails.Equals.
            if (value == null || value.Equals(PrimaryEmail))
            {
                return;
            }

            // Precondition: contact details have been loaded. Only the missing email set is
            // created here.
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails.EmailAddresses == null)
            {
                EmailAddressSet emailAddresses;
                contactDetails.EmailAddresses = emailAddresses = new EmailAddressSet();
            }

            _contactDetails.EmailAddresses.Primary = value;
            // Fire-and-forget: the setter returns before the cache write and the
            // ContactChangedMessage happen.
            Task.Run(new Func<Task>(SaveContactDetailsAsync));
        }
    }

    public EmailDetails? AlternateEmail
    {
        get
        {
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails == null)
            {
                return null;
            }

            EmailAddressSet emailAddresses = contactDetails.EmailAddresses;
            if (emailAddresses == null)
            {
                return null;
            }

            return emailAddresses.Alternate;
        }
    }

    public PhoneDetails? MobilePhone
    {
        get
        {
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails == null)
            {
                return null;
            }

            PhoneNumberList phoneNumbers = contactDetails.PhoneNumbers;
            if (phoneNumbers == null)
            {
                return null;
            }

            return phoneNumbers.Mobile;
        }

        // Follows the same pattern as the email setter: it skips null or equal values, creates a
        // missing phone list, then saves in the background.
        set
        {
            if (value == null || value.Equals(MobilePhone))
            {
                return;
            }

            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails.PhoneNumbers == null)
            {
                PhoneNumberList phoneNumbers;
                contactDetails.PhoneNumbers = phoneNumbers = new PhoneNumberList();
            }

            _contactDetails.PhoneNumbers.Mobile = value;
            Task.Run(new Func<Task>(SaveContactDetailsAsync));
        }
    }

    public PhoneDetails? HomePhone
    {
        get
        {
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails == null)
            {
                return null;
            }

            PhoneNumberList phoneNumbers = contactDetails.PhoneNumbers;
            if (phoneNumbers == null)
            {
                return null;
            }

            return phoneNumbers.Home;
        }

        // Same pattern as the mobile setter, but it writes the home slot.
        set
        {
            if (value == null || value.Equals(HomePhone))
            {
                return;
            }

            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails.PhoneNumbers == null)
            {
                PhoneNumberList phoneNumbers;
                contactDetails.PhoneNumbers = phoneNumbers = new PhoneNumberList();
            }

            _contactDetails.PhoneNumbers.Home = value;
            Task.Run(new Func<Task>(SaveContactDetailsAsync));
        }
    }

    public PhoneDetails? AlternatePhone
    {
        get
        {
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails == null)
            {
                return null;
            }

            PhoneNumberList phoneNumbers = contactDetails.PhoneNumbers;
            if (phoneNumbers == null)
            {
                return null;
            }

            return phoneNumbers.Alternate;
        }
    }

    /// <summary>
    /// Gives the postal and residential addresses together. The setter replaces the whole set in
    /// one assignment.
    /// </summary>
    public StandardAddressSet StandardAddresses
    {
        get
        {
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails == null)
            {
                return null;
            }

            ContactSelection addresses = contactDetails.Addresses;
            if (addresses == null)
            {
                return null;
            }

            return addresses.Standard;
        }

        set
        {
            // Equality is checked on the whole set, so changing any address inside it counts as a
            // change.
            if (value == null || value.Equals(StandardAddresses))
            {
                return;
            }

            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails.Addresses == null)
            {
                ContactSelection addresses;
                contactDetails.Addresses = addresses = new ContactSelection();
            }

            _contactDetails.Addresses.Standard = value;
            Task.Run(new Func<Task>(SaveContactDetailsAsync));
        }
    }

    public PostalAddress2? PostalAddress
    {
        get
        {
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails == null)
            {
                return null;
            }

            ContactSelection addresses = contactDetails.Addresses;
            if (addresses == null)
            {
                return null;
            }

            StandardAddressSet standardAddresses = addresses.Standard;
            if (standardAddresses == null)
            {
                return null;
            }

            return standardAddresses.Postal;
        }

        set
        {
            if (value == null || value.Equals(PostalAddress))
            {
                return;
            }

            ContactDetails2 contactDetails = _contactDetails;
            // The container is read back from the graph after any creation, so the code below uses
            // the same object whether it was just created or already there.
            ContactSelection addresses;
            if (contactDetails.Addresses == null)
            {
                contactDetails.Addresses = addresses = new ContactSelection();
            }

            addresses = _contactDetails.Addresses;
            // The nested standard set is created too, giving the postal assignment a target at
            // every level.
            if (addresses.Standard == null)
            {
                StandardAddressSet standardAddresses;
                addresses.Standard = standardAddresses = new StandardAddressSet();
            }

            _contactDetails.Addresses.Standard.Postal = value;
            Task.Run(new Func<Task>(SaveContactDetailsAsync));
        }
    }

    public PostalAddress2? ResidentialAddress
    {
        get
        {
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails == null)
            {
                return null;
            }

            ContactSelection addresses = contactDetails.Addresses;
            if (addresses == null)
            {
                return null;
            }

            StandardAddressSet standardAddresses = addresses.Standard;
            if (standardAddresses == null)
            {
                return null;
            }

            return standardAddresses.Residential;
        }

        set
        {
            // Same nested creation as the postal setter, but it writes the residential slot.
            if (value == null || value.Equals(ResidentialAddress))
            {
                return;
            }

            ContactDetails2 contactDetails = _contactDetails;
            ContactSelection addresses;
            if (contactDetails.Addresses == null)
            {
                contactDetails.Addresses = addresses = new ContactSelection();
            }

            addresses = _contactDetails.Addresses;
            if (addresses.Standard == null)
            {
                StandardAddressSet standardAddresses;
                addresses.Standard = standardAddresses = new StandardAddressSet();
            }

            _contactDetails.Addresses.Standard.Residential = value;
            Task.Run(new Func<Task>(SaveContactDetailsAsync));
        }
    }

    /// <summary>
    /// This address sits directly on the selection, outside the standard set, so assigning
    /// StandardAddresses leaves it unchanged.
    /// </summary>
    public PostalAddress2? AlternateAddress
    {
        get
        {
            ContactDetails2 contactDetails = _contactDetails;
            if (contactDetails == null)
            {
                return null;
            }

            ContactSelection addresses = contactDetails.Addresses;
            if (addresses == null)
            {
                return null;
            }

            return addresses.Alternate;
        }
    }

    /// <summary>
    /// Null until preferences are loaded or merged. The three preference getters read straight from
    /// the current object.
    /// </summary>
    public IEnumerable<CommunicationPreference>? EssentialInformation
    {
        get
        {
            CommunicationPreferences preferences = _communicationPreferences;
            if (preferences == null)
            {
                return null;
            }

            return preferences.EssentialInformation;
        }
    }

    public IEnumerable<CommunicationPreference>? MarketingTopics
    {
        get
        {
            CommunicationPreferences preferences = _communicationPreferences;
            if (preferences == null)
            {
                return null;
            }

            return preferences.MarketingTopics;
        }
    }

    public ServiceCommunicationPreferences? ServiceCommunications
    {
        get
        {
            CommunicationPreferences preferences = _communicationPreferences;
            if (preferences == null)
            {
                return null;
            }

            return preferences.ServiceCommunications;
        }
    }

    /// <summary>
    /// False while contact details are missing, so no action is reported before the first load.
    /// Otherwise any email, phone or address action makes it true.
    /// </summary>
    public bool IsUserActionRequired => !(_contactDetails == null) ? HasEmailAction || HasPhoneAction || HasAddressAction : false;

    /// <summary>
    /// Example: a contributor without authority, with another covered person who has it, gets true.
    /// A non-contributor with OnlineAuthority true gets true. If OnlineAuthority is null, the
    /// result is false.
    /// </summary>
    public bool ShowAuthorityMessage
    {
        get
        {
            if (_membershipService == null)
            {
                return false;
            }

            Membership2 membership = _membershipService.Value.Membership;
            CoveredPerson loggedInPerson = membership?.LoggedInPerson;
            if (loggedInPerson == null)
            {
                return false;
            }

            RelationType? relationType = loggedInPerson.Relation;
            RelationType relationType2 = RelationType.Contributor;
            // Covered persons are told apart by Suffix, so the logged-in person's own authority is
            // excluded from the Any check.
            if (!(relationType.GetValueOrDefault() == relationType2 & relationType.HasValue && membership.PersonsCovered.Any((CoveredPerson person) => person.Suffix != loggedInPerson.Suffix && (person.OnlineAuthority ?? false))))
            {
                // Reached when the person is not a contributor, or is a contributor and no other
                // covered person has authority. A missing value counts as no authority.
                bool? onlineAuthority = loggedInPerson.OnlineAuthority;
                if (!onlineAuthority.GetValueOrDefault(false))
                {
                    return false;
                }

                relationType = loggedInPerson.Relation;
                relationType2 = RelationType.Contributor;
                return !(relationType.GetValueOrDefault() == relationType2 & relationType.HasValue);
            }

            return true;
        }
    }

    /// <summary>
    /// Instances that are never disposed still unregister their handlers when finalized.
    /// </summary>
    ~PersonPreferences()
    {
        Unsubscribe();
    }

    public void Dispose()
    {
        Unsubscribe();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Each reason clears exactly one slot: UserRequested clears the home phone, Expired the
    /// alternate phone, Superseded the alternate email, and Failed the alternate address. Any other
    /// value clears nothing but still saves. The containing set must already exist. Unlike the
    /// setters, this awaits the save.
    /// </summary>
    public async Task DeleteAsync(DeleteReason reason)
    {
        switch (reason)
        {
            case DeleteReason.UserRequested:
                _contactDetails.PhoneNumbers.Home = null;
                break;
            case DeleteReason.Expired:
                _contactDetails.PhoneNumbers.Alternate = null;
                break;
            case DeleteReason.Superseded:
                _contactDetails.EmailAddresses.Alternate = null;
                break;
            case DeleteReason.Failed:
                _contactDetails.Addresses.Alternate = null;
                break;
        }

        await SaveContactDetailsAsync().ConfigureAwait(continueOnCapturedContext: false);
    }

    public async Task UpdateSmsState(bool isOptedIn)
    {
        // The token is captured before waiting. A reset or save that happens while this call is
        // queued makes it stop at its first check after acquiring the slot.
        CancellationToken token = _cancellationTokenSource.Token;
        // This wait takes no token, so queuing cannot be cancelled. Cancellation is only observed
        // once the slot is held.
        await _semaphore.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
        try
        {
            token.ThrowIfCancellationRequested();
            // With no logged-in person, the method returns without calling the API. The finally
            // block still releases the slot.
            long? loggedInPersonId = _membershipService.Value.Membership?.LoggedInPersonId;
            long? personId = loggedInPersonId;
            if (!personId.HasValue)
            {
                return;
            }

            bool? result = await SetSmsPreferenceAsync(personId.Value, isOptedIn, token).ConfigureAwait(continueOnCapturedContext: false);
            // The local flag changes only when a mobile number exists. A null API result is stored
            // as false.
            PhoneDetails mobile = _contactDetails?.PhoneNumbers?.Mobile;
            if (mobile != null)
            {
                _contactDetails.PhoneNumbers.Mobile.IsSmsOptIn = result.GetValueOrDefault();
            }

            // The updated details are cached first, and then both models are reloaded so the local
            // copy follows the stored state.
            await _cacheService.Value.SetAsync(ResourceStrings.GetString(40816), _contactDetails).ConfigureAwait(continueOnCapturedContext: false);
            token.ThrowIfCancellationRequested();
            await SyncAllAsync(token).ConfigureAwait(continueOnCapturedContext: false);
            token.ThrowIfCancellationRequested();
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task SubmitCommsPrefAsync(CommunicationPreferences preferences)
    {
        CancellationToken token = _cancellationTokenSource.Token;
        // This wait does take the token. A cancellation while queued throws before the try, so it
        // reaches the caller and nothing is released, because the slot was never acquired.
        await _semaphore.WaitAsync(token).ConfigureAwait(continueOnCapturedContext: false);
        try
        {
            token.ThrowIfCancellationRequested();
            long? membershipId = _membershipService.Value.Membership?.MembershipId;
            long? loggedInPersonId = _membershipService.Value.Membership?.LoggedInPersonId;
            if (!membershipId.HasValue || !loggedInPersonId.HasValue)
            {
                return;
            }

            // Stamps the membership id onto the caller's own object before it is submitted.
            if (preferences.ServiceCommunications != null)
            {
                preferences.ServiceCommunications.MemberNumber = membershipId.Value;
            }

            CommunicationPreferences submitted = await _personApi.Value.SubmitCommsPrefForPersonAsync(loggedInPersonId.Value, preferences, token).ConfigureAwait(continueOnCapturedContext: false);
            // The server's response is merged into the loaded preferences rather than replacing
            // them, so sections absent from the response keep their current values.
            MergeCommunicationPreferences(submitted);
            await _cacheService.Value.SetAsync(ResourceStrings.GetString(40516), _communicationPreferences).ConfigureAwait(continueOnCapturedContext: false);
            token.ThrowIfCancellationRequested();
            await SyncAllAsync(token).ConfigureAwait(continueOnCapturedContext: false);
            token.ThrowIfCancellationRequested();
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            _semaphore.Release();
        }
    }

    /// <summary>
    /// Completes synchronously. It stops in-flight work and clears both models, so the getters
    /// return null and IsUserActionRequired is false until the next load. It does not touch the
    /// semaphore.
    /// </summary>
    private Task ResetAsync()
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
        _communicationPreferences = null;
        _contactDetails = null;
        return Task.CompletedTask;
    }

    private async Task SaveContactDetailsAsync()
    {
        // Every save cancels the previous source. A newer save therefore supersedes an earlier one
        // still running, and it also stops any sync, SMS update or submission holding the old
        // token.
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
        try
        {
            CancellationToken token = _cancellationTokenSource.Token;
            // The same resource key is written and then marked expired.
            await _cacheService.Value.SetAsync(ResourceStrings.GetString(40266), _contactDetails).ConfigureAwait(continueOnCapturedContext: false);
            token.ThrowIfCancellationRequested();
            await _cacheService.Value.SetExpiredAsync(new string[] { ResourceStrings.GetString(40266) }).ConfigureAwait(continueOnCapturedContext: false);
            token.ThrowIfCancellationRequested();
            // Sent only when neither cache step was cancelled.
            _messenger.Value.Send(new ContactChangedMessage(this, true));
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Opting in and opting out use separate endpoints, and both return a nullable result.
    /// </summary>
    private async Task<bool?> SetSmsPreferenceAsync(long personId, bool isOptedIn, CancellationToken cancellationToken)
    {
        if (isOptedIn)
        {
            return await _personApi.Value.SetSmsCommsPrefForPersonAsync(personId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        return await _personApi.Value.RemoveSmsCommsPrefForPersonAsync(personId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Always releases the slot in finally. It is paired with the Wait in the constructor or the
    /// WaitAsync in OnRefreshRequested. Exceptions from the sync still propagate to whoever awaits
    /// this task.
    /// </summary>
    private async Task InitializeAsync()
    {
        CancellationToken token = _cancellationTokenSource.Token;
        try
        {
            await SyncAllAsync(token).ConfigureAwait(continueOnCapturedContext: false);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    /// <summary>
    /// Both loads run concurrently. WhenAll finishes only when both do, and it surfaces a failure
    /// from either.
    /// </summary>
    private async Task SyncAllAsync(CancellationToken cancellationToken)
    {
        await Task.WhenAll(new Task[]
        {
            LoadContactDetailsAsync(cancellationToken),
            LoadCommunicationPreferencesAsync(cancellationToken)
        }).ConfigureAwait(continueOnCapturedContext: false);
    }

    private async Task LoadContactDetailsAsync(CancellationToken cancellationToken)
    {
        // The cache read is given FetchContactDetailsAsync as its fetch delegate. A null result
        // keeps the current details.
        ContactDetails2 contactDetails = await _cacheService.Value.GetAsync<ContactDetails2>(ResourceStrings.GetString(40780), new Func<CancellationToken, Task<ContactDetails2>>(FetchContactDetailsAsync), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        if (contactDetails == null)
        {
            return;
        }

        // Equal data is skipped, so no ContactChangedMessage is sent for a reload that changed
        // nothing.
        if (_contactDetails != null && _contactDetails.Equals(contactDetails))
        {
            return;
        }

        _contactDetails = contactDetails;
        _messenger.Value.Send(new ContactChangedMessage(this, true));
    }

    private async Task LoadCommunicationPreferencesAsync(CancellationToken cancellationToken)
    {
        CommunicationPreferences preferences = await _cacheService.Value.GetAsync<CommunicationPreferences>(ResourceStrings.GetString(40726), new Func<CancellationToken, Task<CommunicationPreferences>>(FetchCommunicationPreferencesAsync), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        if (preferences == null)
        {
            return;
        }

        // Preferences are replaced without an equality check, and no message is sent for them.
        _communicationPreferences = preferences;
    }

    private async Task<ContactDetails2?> FetchContactDetailsAsync(CancellationToken cancellationToken)
    {
        // Without a logged-in person this returns null, which the loader treats as nothing to
        // apply.
        long? loggedInPersonId = _membershipService.Value.Membership?.LoggedInPersonId;
        long? personId = loggedInPersonId;
        if (!personId.HasValue)
        {
            return null;
        }

        return await _contactApi.Value.GetAllInfoForPersonAsync(personId.Value, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    private async Task<CommunicationPreferences?> FetchCommunicationPreferencesAsync(CancellationToken cancellationToken)
    {
        long? loggedInPersonId = _membershipService.Value.Membership?.LoggedInPersonId;
        long? personId = loggedInPersonId;
        if (!personId.HasValue)
        {
            return null;
        }

        return await _personApi.Value.GetAllCommsPrefForPersonAsync(personId.Value, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// The merge is keyed per list: essential and marketing items by TopicId, service settings by
    /// SettingType. A matching entry has its fields overwritten, and an unmatched one is appended.
    /// A null or empty incoming list leaves that section untouched. When no preferences are
    /// loaded, the incoming ones are adopted whole.
    /// </summary>
    private void MergeCommunicationPreferences(CommunicationPreferences? preferences)
    {
        if (preferences == null)
        {
            return;
        }

        // On a first load, the incoming object is adopted by reference and nothing is merged.
        if (_communicationPreferences == null)
        {
            _communicationPreferences = preferences;
            return;
        }

        if (preferences.EssentialInformation != null && preferences.EssentialInformation.Any())
        {
            if (_communicationPreferences.EssentialInformation == null)
            {
                _communicationPreferences.EssentialInformation = preferences.EssentialInformation;
            }
            else
            {
                foreach (CommunicationPreference essentialItem in preferences.EssentialInformation)
                {
                    // The search is linear for each incoming item. If the existing list holds
                    // duplicate TopicIds, only the first match is updated.
                    CommunicationPreference? existing = _communicationPreferences.EssentialInformation.FirstOrDefault((CommunicationPreference item) => item.TopicId == essentialItem.TopicId);
                    if (existing == null)
                    {
                        _communicationPreferences.EssentialInformation.Add(essentialItem);
                        continue;
                    }

                    // TopicId is the match key, so it is not copied. The other four fields are
                    // overwritten. Example: existing [Topic 1 with OptIn false] and incoming
                    // [Topic 1 with OptIn true, Topic 2] give Topic 1 with OptIn true, plus Topic
                    // 2 appended.
                    existing.CommunicationPrefId = essentialItem.CommunicationPrefId;
                    existing.ContactPreference = essentialItem.ContactPreference;
                    existing.OptIn = essentialItem.OptIn;
                    existing.TopicName = essentialItem.TopicName;
                }
            }
        }

        if (preferences.MarketingTopics != null && preferences.MarketingTopics.Any())
        {
            if (_communicationPreferences.MarketingTopics == null)
            {
                _communicationPreferences.MarketingTopics = preferences.MarketingTopics;
            }
            else
            {
                foreach (CommunicationPreference marketingItem in preferences.MarketingTopics)
                {
                    // Marketing topics are merged exactly like essential information, keyed on
                    // TopicId.
                    CommunicationPreference? existingTopic = _communicationPreferences.MarketingTopics.FirstOrDefault((CommunicationPreference item) => item.TopicId == marketingItem.TopicId);
                    if (existingTopic == null)
                    {
                        _communicationPreferences.MarketingTopics.Add(marketingItem);
                        continue;
                    }

                    existingTopic.CommunicationPrefId = marketingItem.CommunicationPrefId;
                    existingTopic.ContactPreference = marketingItem.ContactPreference;
                    existingTopic.OptIn = marketingItem.OptIn;
                    existingTopic.TopicName = marketingItem.TopicName;
                }
            }
        }

        List<ServiceSetting>? serviceSettings = preferences.ServiceCommunications?.ServiceSettings;
        // This is the last section, so returning early here skips only the service settings. Both
        // topic lists have already been merged.
        if (serviceSettings == null || !System.Linq.Enumerable.Any(preferences.ServiceCommunications.ServiceSettings))
        {
            return;
        }

        if (_communicationPreferences.ServiceCommunications == null)
        {
            // The incoming service block, including its MemberNumber, is adopted whole only when
            // none is loaded.
            _communicationPreferences.ServiceCommunications = preferences.ServiceCommunications;
            return;
        }

        if (_communicationPreferences.ServiceCommunications?.ServiceSettings == null)
        {
            // If a service block exists without settings, only the incoming list is taken, and the
            // block's other fields stay as they were.
            _communicationPreferences.ServiceCommunications.ServiceSettings = preferences.ServiceCommunications?.ServiceSettings;
            return;
        }

        foreach (ServiceSetting serviceSetting in preferences.ServiceCommunications?.ServiceSettings)
        {
            // Settings are matched by SettingType. Description, OptIn and SettingName are
            // overwritten, and an unmatched setting is appended.
            ServiceSetting? existingSetting = _communicationPreferences.ServiceCommunications.ServiceSettings.FirstOrDefault((ServiceSetting setting) => setting.SettingType == serviceSetting.SettingType);
            if (existingSetting == null)
            {
                _communicationPreferences.ServiceCommunications.ServiceSettings.Add(serviceSetting);
                continue;
            }

            existingSetting.Description = serviceSetting.Description;
            existingSetting.OptIn = serviceSetting.OptIn;
            existingSetting.SettingName = serviceSetting.SettingName;
        }
    }

    /// <summary>
    /// An async void handler, so the catch-all keeps any failure from escaping the messenger
    /// callback. A message with ShouldRefresh false is ignored.
    /// </summary>
    private async void OnRefreshRequested(object sender, RefreshRequestedMessage message)
    {
        if (!message.ShouldRefresh)
        {
            return;
        }

        try
        {
            // Waits for the slot like the public operations do. InitializeAsync releases it when
            // the reload ends.
            await _semaphore.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
            await InitializeAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (Exception)
        {
        }
    }

    private void OnAuthorityChanged(object sender, AuthorityChangedMessage message)
    {
        // The returned task is already complete, so it is not awaited. No reload is started here,
        // and data stays null until the next refresh.
        ResetAsync();
    }

    private void Unsubscribe()
    {
        _messenger.Value.Unregister<RefreshRequestedMessage>(this);
        _messenger.Value.Unregister<AuthorityChangedMessage>(this);
        // The semaphore is disposed with the subscriptions, so the instance must not be used after
        // Dispose or finalization.
        _semaphore.Dispose();
    }
}
