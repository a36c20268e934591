/*
 * Holds one logged-in person's contact details and communication preferences, loads them through a
 * cache with API fetches as fallback, and writes edits back. A single-slot semaphore serialises
 * loads and submissions: the constructor takes it and the first background reset releases it, so
 * no submission can run until that load finishes. Editing setters store the change and persist it
 * in the background. Each persist, and each clear on a person-change message, swaps the shared
 * cancellation source, so running submissions stop at their next check. Membership messages reload
 * the data, and Dispose or the finalizer unregisters the handlers.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims;

#nullable enable
/// <summary>
/// Implements the contact-info contract over a mutable ContactInfo and CommunicationPreferences
/// pair, which are null until the first load succeeds or after a clear.
/// </summary>
internal sealed class ContactDetailsViewModel : IPersonContactInfo, IDisposable
{
	private readonly Lazy<IContactApi> _contactApi;

	private readonly Lazy<IPersonApi> _personApi;

	private readonly Lazy<IMembershipSession> _membershipSession;

	private readonly Lazy<ICacheService2> _cacheService;

	private readonly Lazy<IMessenger> _messenger;

	/// <summary>
	/// One slot, so at most one load or submission holds it at a time; ResetAsync releases it for
	/// whoever acquired it before calling.
	/// </summary>
	private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

	/// <summary>
	/// Replaced by reloads and nulled by ClearAsync; the editing setters mutate it in place and
	/// dereference it unchecked.
	/// </summary>
	private ContactInfo? _contactInfo;

	/// <summary>
	/// Replaced with a fresh source whenever contact info is persisted or the state is cleared;
	/// operations capture its token at their start.
	/// </summary>
	private CancellationTokenSource? _cancellationTokenSource = new CancellationTokenSource();

	private CommunicationPreferences? _communicationPreferences;

	public ContactDetailsViewModel(Lazy<IContactApi> contactApi, Lazy<IPersonApi> personApi, Lazy<IMembershipSession> membershipSession, Lazy<ICacheService2> cacheService, Lazy<IMessenger> messenger)
	{
		_contactApi = contactApi;
		_personApi = personApi;
		_membershipSession = membershipSession;
		_cacheService = cacheService;
		_messenger = messenger;
		// Both handlers are registered against this instance, so Unsubscribe removes them by the
		// same recipient.
		_messenger.Value.Register<MembershipState>(this, new MessageHandler<object, MembershipState>(OnMembershipChanged));
		_messenger.Value.Register<PlainWrapper>(this, new MessageHandler<object, PlainWrapper>(OnPersonChanged));
		// Takes the gate synchronously before the first load starts, so a submission called right
		// after construction waits until ResetAsync releases it.
		_semaphore.Wait();
		// The load runs on the pool and is not awaited; ResetAsync has no catch, so its failures
		// never reach this constructor.
		Task.Run(ResetAsync).ConfigureAwait(continueOnCapturedContext: false);
	}

	public bool HasNoEmail => PrimaryEmail == null && AlternateEmail == null;

	public bool HasNoPhone
	{
		get
		{
			// True only when all three phone slots are empty.
			if (HomePhone == null && MobilePhone == null)
			{
				return AlternatePhone == null;
			}
			return false;
		}
	}

	public bool HasNoAddress
	{
		get
		{
			if (PostalAddress == null && ResidentialAddress == null)
			{
				return AlternateAddress == null;
			}
			return false;
		}
	}

	/// <summary>
	/// True when no email exists at all, when only an alternate exists, or when the primary is
	/// marked unknown.
	/// </summary>
	public bool HasEmailAction => HasNoEmail || PrimaryEmail == null || PrimaryEmail.IsUnknown;

	public bool HasAddressAction
	{
		get
		{
			// Read once so every address in the check below uses the same authority value.
			bool hasOnlineAuthority = _membershipSession.Value.HasOnlineAuthority;
			Address3?[] addresses = new Address3?[3] { PostalAddress, ResidentialAddress, AlternateAddress };
			// With no address at all the user must act, so the result is true before any address
			// is examined.
			if (!HasNoAddress)
			{
				return addresses.Select(delegate(Address3? address)
				{
					// Without online authority an address needs action only if it is overseas or
					// unknown. With authority an unverified domestic address also counts. For
					// example, with authority and only a known, domestic, verified postal address,
					// all three results are false and the property is false.
					if (!hasOnlineAuthority)
					{
						if (address != null)
						{
							if (!address.IsOverseasAddress)
							{
								return address.IsUnknown;
							}
							return true;
						}
						return false;
					}
					if (address != null)
					{
						if (!address.IsOverseasAddress && !address.IsUnknown)
						{
							return !address.IsVerified;
						}
						return true;
					}
					return false;
				}).Any((bool isActionable) => isActionable);
			}
			return true;
		}
	}

	public bool HasPhoneAction
	{
		get
		{
			if (!HasNoPhone)
			{
				// A missing slot counts as no action; only an existing number marked unknown makes
				// this true.
				return new PhoneNumber2?[3] { HomePhone, MobilePhone, AlternatePhone }.Any((PhoneNumber2? phoneNumber) => phoneNumber?.IsUnknown ?? false);
			}
			return true;
		}
	}

	public EmailAddress2? PrimaryEmail
	{
		get
		{
			return _contactInfo?.EmailAddresses?.Primary;
		}
		set
		{
			// Null or an equal value is ignored, so re-assigning the same email does not trigger a
			// persist. Contact info must already be loaded, or the dereference below throws.
			if (value != null && !value.Equals(PrimaryEmail))
			{
				if (_contactInfo!.EmailAddresses == null)
				{
					_contactInfo!.EmailAddresses = new EmailGroup();
				}
				_contactInfo!.EmailAddresses!.Primary = value;
				// Persists without awaiting, so the setter returns before the cache write
				// finishes.
				Task.Run(PersistContactInfoAsync);
			}
		}
	}

	public EmailAddress2? AlternateEmail => _contactInfo?.EmailAddresses?.Alternate;

	public PhoneNumber2? MobilePhone
	{
		get
		{
			return _contactInfo?.PhoneNumbers?.Mobile;
		}
		set
		{
			// Same rule as the email setter: null or equal values change nothing, and the missing
			// phone group is created on demand.
			if (value != null && !value.Equals(MobilePhone))
			{
				if (_contactInfo!.PhoneNumbers == null)
				{
					_contactInfo!.PhoneNumbers = new PhoneGroup();
				}
				_contactInfo!.PhoneNumbers!.Mobile = value;
				Task.Run(PersistContactInfoAsync);
			}
		}
	}

	public PhoneNumber2? HomePhone
	{
		get
		{
			return _contactInfo?.PhoneNumbers?.Home;
		}
		set
		{
			if (value != null && !value.Equals(HomePhone))
			{
				if (_contactInfo!.PhoneNumbers == null)
				{
					_contactInfo!.PhoneNumbers = new PhoneGroup();
				}
				_contactInfo!.PhoneNumbers!.Home = value;
				Task.Run(PersistContactInfoAsync);
			}
		}
	}

	public PhoneNumber2? AlternatePhone => _contactInfo?.PhoneNumbers?.Alternate;

	public AddressDetails? StandardAddresses
	{
		get
		{
			return _contactInfo?.Addresses?.Standard;
		}
		set
		{
			// Replaces the whole standard address pair at once and creates the address container
			// if it is absent.
			if (value != null && !value.Equals(StandardAddresses))
			{
				if (_contactInfo!.Addresses == null)
				{
					_contactInfo!.Addresses = new OptionPair();
				}
				_contactInfo!.Addresses!.Standard = value;
				Task.Run(PersistContactInfoAsync);
			}
		}
	}

	public Address3? PostalAddress
	{
		get
		{
			return _contactInfo?.Addresses?.Standard?.Postal;
		}
		set
		{
			// Creates both the address container and the standard pair as needed, so a postal
			// address can be set even when none was loaded.
			if (value != null && !value.Equals(PostalAddress))
			{
				if (_contactInfo!.Addresses == null)
				{
					_contactInfo!.Addresses = new OptionPair();
				}
				if (_contactInfo!.Addresses!.Standard == null)
				{
					_contactInfo!.Addresses!.Standard = new AddressDetails();
				}
				_contactInfo!.Addresses!.Standard!.Postal = value;
				Task.Run(PersistContactInfoAsync);
			}
		}
	}

	public Address3? ResidentialAddress
	{
		get
		{
			return _contactInfo?.Addresses?.Standard?.Residential;
		}
		set
		{
			if (value != null && !value.Equals(ResidentialAddress))
			{
				if (_contactInfo!.Addresses == null)
				{
					_contactInfo!.Addresses = new OptionPair();
				}
				if (_contactInfo!.Addresses!.Standard == null)
				{
					_contactInfo!.Addresses!.Standard = new AddressDetails();
				}
				_contactInfo!.Addresses!.Standard!.Residential = value;
				Task.Run(PersistContactInfoAsync);
			}
		}
	}

	public Address3? AlternateAddress => _contactInfo?.Addresses?.Alternate;

	public IEnumerable<CommunicationTopic>? EssentialInformation => _communicationPreferences?.EssentialInformation;

	public IEnumerable<CommunicationTopic>? MarketingTopics => _communicationPreferences?.MarketingTopics;

	public ServiceCommunicationGroup? ServiceCommunications => _communicationPreferences?.ServiceCommunications;

	public bool IsUserActionRequired
	{
		get
		{
			// Before the first successful load, or after a clear, no action is reported.
			if (_contactInfo != null)
			{
				if (!HasEmailAction && !HasPhoneAction)
				{
					return HasAddressAction;
				}
				return true;
			}
			return false;
		}
	}

	public bool ShowAuthorityMessage
	{
		get
		{
			if (_membershipSession == null)
			{
				return false;
			}
			MembershipInfo membership = _membershipSession.Value.Membership;
			CoveredPerson loggedInPerson = membership?.LoggedInPerson;
			if (loggedInPerson == null)
			{
				return false;
			}
			// A contributor sees the message when another covered person, told apart by Suffix,
			// has online authority. Otherwise it appears only for a non-contributor who holds
			// online authority.
			if (loggedInPerson.Relation == RelationType.Contributor && membership.PersonsCovered.Any((CoveredPerson item) => item.Suffix != loggedInPerson.Suffix && (item.OnlineAuthority ?? false)))
			{
				return true;
			}
			if (loggedInPerson.OnlineAuthority ?? false)
			{
				return loggedInPerson.Relation != RelationType.Contributor;
			}
			return false;
		}
	}

	/// <summary>
	/// The finalizer runs the same cleanup as Dispose, for instances never disposed explicitly.
	/// </summary>
	~ContactDetailsViewModel()
	{
		Unsubscribe();
	}

	public void Dispose()
	{
		Unsubscribe();
		// Skips the finalizer since cleanup has already run.
		GC.SuppressFinalize(this);
	}

	public async Task DeleteAsync(ContactType contactType)
	{
		// A value with no matching case clears nothing but still persists.
		switch (contactType)
		{
		case ContactType.Email:
			_contactInfo!.PhoneNumbers!.Home = null;
			break;
		case ContactType.Phone:
			_contactInfo!.PhoneNumbers!.Alternate = null;
			break;
		case ContactType.Address:
			_contactInfo!.EmailAddresses!.Alternate = null;
			break;
		case ContactType.Sms:
			_contactInfo!.Addresses!.Alternate = null;
			break;
		}
		// Awaited here, unlike the setters, so the caller resumes only after the cache write and
		// notification.
		await PersistContactInfoAsync().ConfigureAwait(continueOnCapturedContext: false);
	}

	public async Task UpdateSmsState(bool enabled)
	{
		// The token is captured before waiting. If a later persist or clear replaces the source,
		// this call stops at its next check. The wait itself takes no token, so the finally block
		// releases only a gate this call holds.
		CancellationToken cancellationToken = _cancellationTokenSource!.Token;
		try
		{
			await _semaphore.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
			cancellationToken.ThrowIfCancellationRequested();
			// With no logged-in person the call returns quietly, and the finally block still
			// releases the gate.
			long? loggedInPersonId = _membershipSession.Value.Membership?.LoggedInPersonId;
			if (!loggedInPersonId.HasValue)
			{
				return;
			}
			bool? smsOptIn = await SetSmsPreferenceAsync(loggedInPersonId.Value, enabled, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			if (_contactInfo?.PhoneNumbers?.Mobile != null)
			{
				// A null API result becomes false through GetValueOrDefault, so an unknown answer
				// clears the opt-in flag on the mobile number.
				_contactInfo.PhoneNumbers.Mobile.IsSmsOptIn = smsOptIn.GetValueOrDefault();
			}
			// Caches the held contact info, including the updated flag, before reloading both sets
			// of data.
			await _cacheService.Value.SetAsync(StringTable3.GetString(62573), _contactInfo).ConfigureAwait(continueOnCapturedContext: false);
			cancellationToken.ThrowIfCancellationRequested();
			await RefreshAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			cancellationToken.ThrowIfCancellationRequested();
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
		// Same token-then-wait pattern as UpdateSmsState.
		CancellationToken cancellationToken = _cancellationTokenSource!.Token;
		try
		{
			await _semaphore.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
			cancellationToken.ThrowIfCancellationRequested();
			long? membershipId = _membershipSession.Value.Membership?.MembershipId;
			long? loggedInPersonId = _membershipSession.Value.Membership?.LoggedInPersonId;
			// Both ids are required; missing either ends the call without submitting.
			if (!membershipId.HasValue || !loggedInPersonId.HasValue)
			{
				return;
			}
			if (preferences.ServiceCommunications != null)
			{
				// Writes the membership id into the caller's object, so the argument is changed as
				// a side effect.
				preferences.ServiceCommunications.MemberNumber = membershipId.Value;
			}
			CommunicationPreferences? submitted = await _personApi.Value.SubmitCommsPrefForPersonAsync(loggedInPersonId.Value, preferences, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			// The server's reply is merged into the held preferences rather than replacing them,
			// then the merged set is cached.
			MergePreferences(submitted);
			await _cacheService.Value.SetAsync(StringTable3.GetString(62947), _communicationPreferences).ConfigureAwait(continueOnCapturedContext: false);
			cancellationToken.ThrowIfCancellationRequested();
			await RefreshAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			cancellationToken.ThrowIfCancellationRequested();
		}
		catch (OperationCanceledException)
		{
		}
		finally
		{
			_semaphore.Release();
		}
	}

	private Task ClearAsync()
	{
		// Cancels whatever operations hold the old token, then installs a fresh source so later
		// operations can run.
		_cancellationTokenSource?.Cancel();
		_cancellationTokenSource = new CancellationTokenSource();
		// Dropping both objects makes every getter return null and IsUserActionRequired false
		// until the next load.
		_contactInfo = null;
		_communicationPreferences = null;
		return Task.CompletedTask;
	}

	private async Task PersistContactInfoAsync()
	{
		// Replacing the source here stops any submission or earlier persist at its next token
		// check.
		_cancellationTokenSource?.Cancel();
		_cancellationTokenSource = new CancellationTokenSource();
		try
		{
			CancellationToken cancellationToken = _cancellationTokenSource.Token;
			// Writes the contact info to the cache and then marks that same key expired, so a
			// later reload goes past the cached copy.
			await _cacheService.Value.SetAsync(StringTable3.GetString(62174), _contactInfo).ConfigureAwait(continueOnCapturedContext: false);
			cancellationToken.ThrowIfCancellationRequested();
			await _cacheService.Value.SetExpiredAsync(new string[1] { StringTable3.GetString(62174) }).ConfigureAwait(continueOnCapturedContext: false);
			cancellationToken.ThrowIfCancellationRequested();
			// Sent only if neither step was cancelled; a cancellation is swallowed and nothing is
			// sent.
			_messenger.Value.Send(new ReadOnlyFlag(this, true));
		}
		catch (OperationCanceledException)
		{
		}
	}

	/// <summary>
	/// Chooses the set or remove API call by the flag and passes the nullable result through.
	/// </summary>
	private async Task<bool?> SetSmsPreferenceAsync(long personId, bool enabled, CancellationToken cancellationToken)
	{
		if (enabled)
		{
			return await _personApi.Value.SetSmsCommsPrefForPersonAsync(personId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		}
		return await _personApi.Value.RemoveSmsCommsPrefForPersonAsync(personId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
	}

	/// <summary>
	/// Expects its caller to hold the semaphore and always releases it, even when the refresh
	/// throws; exceptions are not caught here.
	/// </summary>
	private async Task ResetAsync()
	{
		CancellationToken cancellationToken = _cancellationTokenSource!.Token;
		try
		{
			await RefreshAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		}
		finally
		{
			_semaphore.Release();
		}
	}

	private async Task RefreshAsync(CancellationToken cancellationToken)
	{
		// Both loads run concurrently; WhenAll completes only after both finish, and a failure in
		// either is rethrown then.
		await Task.WhenAll(new Task[2]
		{
			ReloadContactInfoAsync(cancellationToken),
			ReloadCommsPreferencesAsync(cancellationToken)
		}).ConfigureAwait(continueOnCapturedContext: false);
	}

	private async Task ReloadContactInfoAsync(CancellationToken cancellationToken)
	{
		// The fetch method is handed to the cache service as the loader for this key.
		ContactInfo? contactInfo = await _cacheService.Value.GetAsync(StringTable3.GetString(62629), FetchContactInfoAsync, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		// A null result leaves the held contact info unchanged rather than clearing it.
		if (contactInfo == null)
		{
			return;
		}
		// An equal result sends no message, so listeners are notified only on a real change.
		if (_contactInfo != null && _contactInfo.Equals(contactInfo))
		{
			return;
		}
		_contactInfo = contactInfo;
		_messenger.Value.Send(new ReadOnlyFlag(this, true));
	}

	private async Task ReloadCommsPreferencesAsync(CancellationToken cancellationToken)
	{
		CommunicationPreferences? preferences = await _cacheService.Value.GetAsync(StringTable3.GetString(62678), FetchCommsPreferencesAsync, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		// As with contact info, null keeps the held preferences.
		if (preferences != null)
		{
			_communicationPreferences = preferences;
		}
	}

	private async Task<ContactInfo?> FetchContactInfoAsync(CancellationToken cancellationToken)
	{
		long? loggedInPersonId = _membershipSession.Value.Membership?.LoggedInPersonId;
		// Without a logged-in person nothing is fetched and null is returned, which the reload
		// treats as no change.
		if (!loggedInPersonId.HasValue)
		{
			return null;
		}
		return await _contactApi.Value.GetAllInfoForPersonAsync(loggedInPersonId.Value, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
	}

	private async Task<CommunicationPreferences?> FetchCommsPreferencesAsync(CancellationToken cancellationToken)
	{
		long? loggedInPersonId = _membershipSession.Value.Membership?.LoggedInPersonId;
		if (!loggedInPersonId.HasValue)
		{
			return null;
		}
		return await _personApi.Value.GetAllCommsPrefForPersonAsync(loggedInPersonId.Value, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
	}

	/// <summary>
	/// With no preferences held, the incoming ones are adopted whole. Null or empty incoming lists
	/// leave the held ones untouched.
	/// </summary>
	private void MergePreferences(CommunicationPreferences? preferences)
	{
		if (preferences == null)
		{
			return;
		}
		if (_communicationPreferences == null)
		{
			_communicationPreferences = preferences;
			return;
		}
		// Topics are matched by TopicId: a match has its four fields overwritten in place, and an
		// unmatched topic is appended. For example, held ids 1 and 2 plus incoming 2 and 3 gives
		// 1, an updated 2, then 3.
		if (preferences.EssentialInformation != null && preferences.EssentialInformation.Any())
		{
			if (_communicationPreferences!.EssentialInformation == null)
			{
				_communicationPreferences!.EssentialInformation = preferences.EssentialInformation;
			}
			else
			{
				foreach (CommunicationTopic essential in preferences.EssentialInformation)
				{
					CommunicationTopic? existing = _communicationPreferences!.EssentialInformation!.FirstOrDefault((CommunicationTopic topic) => topic.TopicId == essential.TopicId);
					if (existing == null)
					{
						_communicationPreferences!.EssentialInformation!.Add(essential);
						continue;
					}
					existing.CommunicationPrefId = essential.CommunicationPrefId;
					existing.ContactPreference = essential.ContactPreference;
					existing.OptIn = essential.OptIn;
					existing.TopicName = essential.TopicName;
				}
			}
		}
		if (preferences.MarketingTopics != null && preferences.MarketingTopics.Any())
		{
			if (_communicationPreferences!.MarketingTopics == null)
			{
				_communicationPreferences!.MarketingTopics = preferences.MarketingTopics;
			}
			else
			{
				foreach (CommunicationTopic marketingTopic in preferences.MarketingTopics)
				{
					CommunicationTopic? existing = _communicationPreferences!.MarketingTopics!.FirstOrDefault((CommunicationTopic topic) => topic.TopicId == marketingTopic.TopicId);
					if (existing == null)
					{
						_communicationPreferences!.MarketingTopics!.Add(marketingTopic);
						continue;
					}
					existing.CommunicationPrefId = marketingTopic.CommunicationPrefId;
					existing.ContactPreference = marketingTopic.ContactPreference;
					existing.OptIn = marketingTopic.OptIn;
					existing.TopicName = marketingTopic.TopicName;
				}
			}
		}
		// With no incoming service settings the merge stops here, so only the two topic lists may
		// have changed.
		if (preferences.ServiceCommunications?.ServiceSettings == null || !preferences.ServiceCommunications.ServiceSettings.Any())
		{
			return;
		}
		if (_communicationPreferences!.ServiceCommunications == null)
		{
			_communicationPreferences!.ServiceCommunications = preferences.ServiceCommunications;
		}
		else if (_communicationPreferences!.ServiceCommunications!.ServiceSettings == null)
		{
			_communicationPreferences!.ServiceCommunications!.ServiceSettings = preferences.ServiceCommunications.ServiceSettings;
		}
		else
		{
			foreach (ServiceSetting serviceSetting in preferences.ServiceCommunications.ServiceSettings)
			{
				// Service settings are matched by SettingType instead of an id, and updated or
				// appended in the same way as topics.
				ServiceSetting? existing = _communicationPreferences!.ServiceCommunications!.ServiceSettings!.FirstOrDefault((ServiceSetting setting) => setting.SettingType == serviceSetting.SettingType);
				if (existing == null)
				{
					_communicationPreferences!.ServiceCommunications!.ServiceSettings!.Add(serviceSetting);
					continue;
				}
				existing.Description = serviceSetting.Description;
				existing.OptIn = serviceSetting.OptIn;
				existing.SettingName = serviceSetting.SettingName;
			}
		}
	}

	private async void OnMembershipChanged(object sender, MembershipState message)
	{
		// Only an active membership triggers a reload; other states are ignored.
		if (message.IsActive)
		{
			try
			{
				// Takes the gate that ResetAsync releases; exceptions are swallowed because an
				// async void handler has no caller to receive them.
				await _semaphore.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
				await ResetAsync().ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (Exception)
			{
			}
		}
	}

	private async void OnPersonChanged(object sender, PlainWrapper message)
	{
		// Runs without the semaphore, so it can cancel and clear while a submission holds the
		// gate.
		await ClearAsync().ConfigureAwait(continueOnCapturedContext: false);
	}

	private void Unsubscribe()
	{
		_messenger.Value.Unregister<MembershipState>(this);
		_messenger.Value.Unregister<PlainWrapper>(this);
		// The semaphore is disposed together with the subscriptions, so the instance cannot load
		// or submit after cleanup.
		_semaphore.Dispose();
	}
}
