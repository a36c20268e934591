/*
 * Keeps members' digital cards as a JSON list in a secure key store, decides when to prompt the
 * member to choose a card preference, and keeps the default-card flag in step with the current
 * policy. The constructor registers three messenger handlers, and Dispose removes them. Preference
 * reads share preferenceCancellation, so a newer read or a logout makes an older read return its
 * fallback. OnMembershipChanged and OnChatReady both rewrite the stored card list while holding a
 * one-slot semaphore. Subclasses supply opening, install detection and the feature default, and
 * may override install, refresh and default-card handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Newtonsoft.Json;

namespace App.Claims;

public abstract class DigitalCardManager : DigitalCardService2, IDisposable
{
  private readonly Lazy<MembershipService> membershipService;
  private readonly Lazy<ICacheService> cacheService;
  private readonly Lazy<IPersonApi> personApi;
  private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
  private readonly Lazy<ILoggingService> loggingService;
  protected readonly Lazy<ISecureKeyStore> dataStore;
  private readonly Lazy<PolicyService> policyService;
  private readonly Lazy<ISharedMessenger> messenger;
  /// <summary>
  /// Null until the first preference read; each read replaces it, so a later read or a logout
  /// cancels any read still in flight.
  /// </summary>
  private CancellationTokenSource preferenceCancellation;

  protected abstract bool DefaultFeatureOn { get; }

  public abstract Task<bool> IsDigitalCardInstalledAsync();

  public abstract Task OpenDigitalCardAsync(bool launchedByUser, bool showFallback = true);

  public abstract Task OpenInAppDigitalCard();

  /// <summary>
  /// The count of one lets only one card-list update run at a time.
  /// </summary>
  private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);

  /// <summary>
  /// Each membership change cancels the previous one, so only the newest message's merge is saved.
  /// </summary>
  private CancellationTokenSource refreshCancellation = new CancellationTokenSource();

  protected DigitalCardManager(Lazy<MembershipService> membershipService, Lazy<ICacheService> cacheService, Lazy<IPersonApi> personApi, Lazy<PolicyService> policyService, Lazy<ISecureKeyStore> dataStore, Lazy<IRemoteConfiguration> remoteConfiguration, Lazy<ILoggingService> loggingService, Lazy<ISharedMessenger> messenger)
  {
    this.membershipService = membershipService;
    this.cacheService = cacheService;
    this.personApi = personApi;
    this.dataStore = dataStore;
    this.policyService = policyService;
    this.remoteConfiguration = remoteConfiguration;
    this.loggingService = loggingService;
    this.messenger = messenger;
    // The same three message types registered here are unregistered in Dispose, with this instance
    // as the recipient.
    this.messenger.Value.Register<AuthorityChangedMessage>(this, this.OnMemberLoggedOut);
    this.messenger.Value.Register<MembershipChangedMessage2>(this, this.OnMembershipChanged);
    this.messenger.Value.Register<ChatReadyMessage>(this, this.OnChatReady);
  }

  protected Lazy<ISharedMessenger> Messenger
  {
    get => this.messenger;
  }

  public virtual void Dispose()
  {
    this.messenger.Value.Unregister<AuthorityChangedMessage>(this);
    this.messenger.Value.Unregister<MembershipChangedMessage2>(this);
    this.messenger.Value.Unregister<ChatReadyMessage>(this);
  }

  public async Task<bool> IsDigitalCardFeatureOnAsync()
  {
    // DefaultFeatureOn is the value used when the remote configuration gives no answer for the
    // flag.
    return await this.remoteConfiguration.Value.IsFeatureOnAsync(CardFeature.Flag4, this.DefaultFeatureOn);
  }

  public async Task<bool> ShouldRequestCardPreferenceAsync()
  {
    try
    {
      // Cancelling the earlier source makes that call throw at its next
      // ThrowIfCancellationRequested, so it ends in the empty catch and returns false.
      this.preferenceCancellation?.Cancel();
      this.preferenceCancellation = new CancellationTokenSource();
      // FetchCardPreferenceAsync is passed to the cache call as the way to load the preference
      // from the person API.
      CardPreference? preference = await this.cacheService.Value.GetAsync<CardPreference?>(ResourceStrings.GetString(39485), this.FetchCardPreferenceAsync);
      this.preferenceCancellation.Token.ThrowIfCancellationRequested();
      // A DigitalCard choice means no prompt. A null or other preference falls through to the
      // reminder date check.
      if (preference.HasValue && preference.Value == CardPreference.DigitalCard)
        return false;
      bool isDue = await this.IsReminderDueAsync();
      this.preferenceCancellation.Token.ThrowIfCancellationRequested();
      return isDue;
    }
    catch (OperationCanceledException)
    {
    }
    catch (Exception ex)
    {
      await this.loggingService.Value.LogHandledExceptionAsync(ex);
    }
    // A cancelled or failed read means no prompt.
    return false;
  }

  public async Task<CardPreference?> GetCardPreferenceAsync()
  {
    // A service that is not ready, or no logged-in person, gives null, the same result as a failed
    // fetch.
    if (!await this.membershipService.Value.IsReadyAsync())
      return null;
    long? personId = this.membershipService.Value.Membership?.LoggedInPersonId;
    if (!personId.HasValue)
      return null;
    try
    {
      // This uses the same cancel-and-replace pattern as ShouldRequestCardPreferenceAsync, so the
      // two reads also cancel each other.
      this.preferenceCancellation?.Cancel();
      this.preferenceCancellation = new CancellationTokenSource();
      CardPreference? preference = await this.cacheService.Value.GetAsync<CardPreference?>(ResourceStrings.GetString(40032), this.FetchCardPreferenceAsync);
      this.preferenceCancellation.Token.ThrowIfCancellationRequested();
      return preference;
    }
    catch (OperationCanceledException)
    {
    }
    catch (Exception ex)
    {
      await this.loggingService.Value.LogHandledExceptionAsync(ex);
    }
    return null;
  }

  public async Task SetCardPreferenceAsync(CardPreference? preference)
  {
    if (!await this.membershipService.Value.IsReadyAsync())
      return;
    // As in GetCardPreferenceAsync, Membership is null-checked here, so a ready service with no
    // membership simply returns.
    long? personId = this.membershipService.Value.Membership?.LoggedInPersonId;
    if (!personId.HasValue)
      return;
    try
    {
      // A null preference skips the API write but still moves the reminder dates.
      if (preference.HasValue)
      {
        await this.personApi.Value.UpdateCardPreferencesAsync(personId.Value, preference.Value, CancellationToken.None);
        // The cache entry is expired after the write, so a later read fetches the updated value.
        await this.cacheService.Value.SetExpiredAsync(new string[] { ResourceStrings.GetString(40698) });
      }
      await this.UpdateReminderAsync(preference);
    }
    catch (Exception ex)
    {
      await this.loggingService.Value.LogHandledExceptionAsync(ex);
    }
  }

  public Task InstallDigitalCardAsync()
  {
    return this.InstallDigitalCardAsync(CancellationToken.None);
  }

  public virtual Task InstallDigitalCardAsync(CancellationToken cancellationToken)
  {
    return Task.CompletedTask;
  }

  public Task RefreshAsync()
  {
    return this.RefreshAsync(CancellationToken.None);
  }

  public virtual Task RefreshAsync(CancellationToken cancellationToken)
  {
    return Task.CompletedTask;
  }

  public async Task<List<DigitalCard3>> GetAllDigitalCardsAsync()
  {
    // A missing or empty string gives an empty list, and so does malformed JSON. A literal JSON
    // null makes the deserializer return null, which both message handlers allow for.
    string json = await ((IDataStore)this.dataStore.Value).GetStringAsync(ResourceStrings.GetString(40004));
    if (string.IsNullOrEmpty(json))
      return new List<DigitalCard3>();
    try
    {
      return JsonConvert.DeserializeObject<List<DigitalCard3>>(json);
    }
    catch (JsonException)
    {
      return new List<DigitalCard3>();
    }
  }

  public virtual Task SetDefaultCardAsync(DigitalCard3 card)
  {
    return Task.CompletedTask;
  }

  public virtual Task<DigitalCard3> GetDefaultCardAsync()
  {
    // The base version returns the membership's card. Subclasses may override it.
    return Task.FromResult<DigitalCard3>(this.membershipService.Value.Card);
  }

  protected virtual void OnMemberLoggedOut(object sender, AuthorityChangedMessage message)
  {
    CancellationTokenSource cancellation = this.preferenceCancellation;
    if (cancellation == null)
      return;
    // Cancelling makes any in-flight preference read drop its result instead of returning it after
    // logout.
    cancellation.Cancel();
  }

  private async Task<CardPreference?> FetchCardPreferenceAsync()
  {
    long? personId = this.membershipService.Value.Membership?.LoggedInPersonId;
    // With no logged-in person the API is not called.
    if (!personId.HasValue)
      return null;
    return await this.personApi.Value.GetCardPreferencesAsync(personId.Value, CancellationToken.None);
  }

  private async Task<bool> IsReminderDueAsync()
  {
    Policy2 policy = await this.policyService.Value.GetCurrentPolicyAsync();
    // Without a current policy the reminder is never due.
    if (policy == null)
      return false;
    DateTime? reminderDate = await ((IDataStore)this.dataStore.Value).GetDateTimeAsync(ResourceStrings.GetString(40308), policy);
    // No stored date means the prompt is due now. A stored date of yesterday or today is due, and
    // tomorrow is not.
    if (!reminderDate.HasValue)
      return true;
    return reminderDate.Value <= DateTime.Today;
  }

  private async Task UpdateReminderAsync(CardPreference? preference)
  {
    // Once DigitalCard is chosen, the stored dates are left as they are and the reminder schedule
    // stops.
    if (preference.HasValue && preference.GetValueOrDefault() == CardPreference.DigitalCard)
      return;
    DateTime today = DateTime.Today;
    Policy2 policy = await this.policyService.Value.GetCurrentPolicyAsync();
    if (policy == null)
      return;
    IDataStore store = (IDataStore)this.dataStore.Value;
    // Dates are stored per policy. The first time through, today is recorded as the first prompt.
    // The next reminder is set for tomorrow when there is no preference, and six months ahead for
    // PlasticCard. Any other preference saves only the first-prompt date.
    DateTime? firstPrompt = await store.GetDateTimeAsync(ResourceStrings.GetString(38916), policy);
    if (!firstPrompt.HasValue)
    {
      await store.SaveDateTimeAsync(ResourceStrings.GetString(38916), today, policy);
      if (!preference.HasValue)
        await store.SaveDateTimeAsync(ResourceStrings.GetString(38981), today.AddDays(1.0), policy);
      else if (preference == CardPreference.PlasticCard)
        await store.SaveDateTimeAsync(ResourceStrings.GetString(38981), today.AddMonths(6), policy);
      return;
    }
    // Choosing the plastic card later also defers the next reminder by six months from today.
    if (preference == CardPreference.PlasticCard)
    {
      await store.SaveDateTimeAsync(ResourceStrings.GetString(38981), today.AddMonths(6), policy);
      return;
    }
    // The interval grows with the days since the first prompt. For example, 3 days gives tomorrow,
    // 10 days gives 7 days ahead, and 30 days gives 14 days ahead.
    double elapsedDays = (today - firstPrompt.Value).TotalDays;
    if (elapsedDays < 7.0)
      await store.SaveDateTimeAsync(ResourceStrings.GetString(38981), today.AddDays(1.0), policy);
    else if (elapsedDays < 28.0)
      await store.SaveDateTimeAsync(ResourceStrings.GetString(38981), today.AddDays(7.0), policy);
    else
      await store.SaveDateTimeAsync(ResourceStrings.GetString(38981), today.AddDays(14.0), policy);
  }

  private async void OnChatReady(object sender, ChatReadyMessage message)
  {
    Policy2 policy = message.ChangedPolicy;
    // The policy needs both a membership number and a suffix to identify the default card.
    if (policy == null || !policy.MembershipNumber.HasValue || !message.ChangedPolicy.Suffix.HasValue)
      return;
    List<DigitalCard3> cards = await this.GetAllDigitalCardsAsync();
    if (ArrayUtil.IsNullOrEmpty<DigitalCard3>(cards))
      return;
    try
    {
      // This waits without a token, so the handler cannot be cancelled while it waits.
      await this.semaphore.WaitAsync();
      long membershipNumber = message.ChangedPolicy.MembershipNumber.Value;
      int suffix = message.ChangedPolicy.Suffix.Value;
      DigitalCard3 defaultCard = null;
      foreach (DigitalCard3 card in cards)
      {
        // Every card's flag is recomputed, so cards that no longer match are cleared. If several
        // cards match, all are flagged, and the last one is passed to SetDefaultCardAsync.
        card.IsDefault = card.MembershipId == membershipNumber && card.Suffix == suffix;
        if (card.IsDefault)
          defaultCard = card;
      }
      if (defaultCard != null)
        await this.SetDefaultCardAsync(defaultCard);
      // The list is saved even when nothing matched, so the cleared flags are stored.
      await this.SaveCardsAsync(cards);
    }
    catch (OperationCanceledException)
    {
    }
    finally
    {
      this.semaphore.Release();
    }
  }

  private async void OnMembershipChanged(object sender, MembershipChangedMessage2 message)
  {
    // A message without a card changes nothing and does not cancel an earlier refresh.
    if (message.Card == null)
      return;
    this.refreshCancellation?.Cancel();
    this.refreshCancellation = new CancellationTokenSource();
    CancellationToken token = this.refreshCancellation.Token;
    // WaitAsync can throw before taking the slot, so the finally block releases only when this
    // handler took it.
    bool acquired = false;
    try
    {
      await this.semaphore.WaitAsync(token);
      acquired = true;
      token.ThrowIfCancellationRequested();
      Task<List<DigitalCard3>> cardsTask = this.GetAllDigitalCardsAsync();
      Task<Policy2> policyTask = this.policyService.Value.GetCurrentPolicyAsync(token);
      // The card list and the policy load at the same time, and both must finish before either is
      // used.
      await Task.WhenAll(cardsTask, policyTask);
      token.ThrowIfCancellationRequested();
      Policy2 policy = await policyTask;
      if (policy == null || !policy.MembershipNumber.HasValue || !policy.Suffix.HasValue)
        return;
      // A null list from stored JSON null becomes a new empty list, so the merge can add to it.
      List<DigitalCard3> cards = await cardsTask ?? new List<DigitalCard3>();
      await this.MergeCardAsync(cards, policy, message.Card);
      token.ThrowIfCancellationRequested();
      await this.SaveCardsAsync(cards);
    }
    catch (OperationCanceledException)
    {
    }
    finally
    {
      if (acquired)
        this.semaphore.Release();
    }
  }

  private async Task MergeCardAsync(ICollection<DigitalCard3> cards, Policy2 policy, DigitalCard3 card)
  {
    DigitalCard3 defaultCard = null;
    // Cards match on MembershipId plus Suffix. A match is updated in place, so other cards and
    // their flags stay unchanged.
    DigitalCard3 existing = cards.FirstOrDefault(x => x.MembershipId == card.MembershipId && x.Suffix == card.Suffix);
    if (existing != null)
    {
      existing.CardNumber = card.CardNumber;
      existing.CustomLogoUrl = card.CustomLogoUrl;
      existing.CoverType = card.CoverType;
      existing.ExpiryDate = card.ExpiryDate;
      existing.SecondaryLabel = card.SecondaryLabel;
      existing.SecondaryValue = card.SecondaryValue;
      // The card is the default only when it matches the current policy's membership number and
      // suffix.
      existing.IsDefault = card.MembershipId == policy.MembershipNumber && card.Suffix == policy.Suffix;
      if (existing.IsDefault)
        defaultCard = existing;
    }
    else
    {
      card.IsDefault = card.MembershipId == policy.MembershipNumber && card.Suffix == policy.Suffix;
      if (card.IsDefault)
        defaultCard = card;
      // An unmatched card is added to the caller's list, which SaveCardsAsync then stores.
      cards.Add(card);
    }
    if (defaultCard != null)
      await this.SetDefaultCardAsync(defaultCard);
  }

  private async Task SaveCardsAsync(IReadOnlyCollection<DigitalCard3> cards)
  {
    // The whole list is written as one JSON string, replacing what was stored before.
    await ((IDataStore)this.dataStore.Value).SaveStringAsync(ResourceStrings.GetString(40448), JsonConvert.SerializeObject(cards));
  }
}
