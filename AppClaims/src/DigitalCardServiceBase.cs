/*
 * Base for a platform-specific digital membership card service. It keeps the member's card
 * preference (digital or plastic), decides when to ask for it again, and maintains a JSON list of
 * stored digital cards. Preference reads go through a cache whose miss path fetches from the
 * person API. Preference writes go to that API and then store dates per policy that decide when
 * the next prompt is due. Three messenger subscriptions made at construction drive the card list:
 * logout cancels pending preference reads, a membership change re-marks the default card, and a
 * card refresh merges an incoming card. The two card handlers share one semaphore so their
 * read-modify-save cycles on the stored list do not interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace App.Claims
{
    public abstract class DigitalCardServiceBase : IDigitalCardService, IDisposable
    {
        /// <summary>
        /// Each dependency is lazy and is resolved on its first Value access, not at construction.
        /// </summary>
        private readonly Lazy<IMembershipSession> _membershipSession;
        private readonly Lazy<ICacheService2> _cacheService;
        private readonly Lazy<IPersonApi> _personApi;
        private readonly Lazy<IConfigurationService> _configurationService;
        private readonly Lazy<IExceptionLogger> _exceptionLogger;
        private readonly Lazy<IStorageService> _storageService;
        private readonly Lazy<IPolicyService> _policyService;
        private readonly Lazy<IMessenger> _messenger;
        /// <summary>
        /// Count of one, so OnMembershipChanged and OnCardsRefresh hold the stored card list one at
        /// a time.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// Replaced by every preference read and cancelled by logout; the token checks after each
        /// await turn that cancellation into a swallowed OperationCanceledException.
        /// </summary>
        private CancellationTokenSource _preferenceTokenSource;
        /// <summary>
        /// Belongs to the card refresh handler; each new refresh message cancels the source of the
        /// one still running.
        /// </summary>
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();

        protected DigitalCardServiceBase(
            Lazy<IMembershipSession> membershipSession,
            Lazy<ICacheService2> cacheService,
            Lazy<IPersonApi> personApi,
            Lazy<IPolicyService> policyService,
            Lazy<IStorageService> storageService,
            Lazy<IConfigurationService> configurationService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMessenger> messenger)
        {
            _membershipSession = membershipSession;
            _cacheService = cacheService;
            _personApi = personApi;
            _storageService = storageService;
            _policyService = policyService;
            _configurationService = configurationService;
            _exceptionLogger = exceptionLogger;
            _messenger = messenger;
            // These registrations keep this instance as a recipient until Dispose calls
            // UnregisterAll.
            Messenger.Value.Register<PlainWrapper>(this, OnMemberLoggedOut);
            Messenger.Value.Register<HandleHolder>(this, OnCardsRefresh);
            Messenger.Value.Register<PairHolder>(
                this,
                OnMembershipChanged);
        }

        /// <summary>
        /// Passed to the configuration service as the default value for the digital card flag.
        /// </summary>
        protected abstract bool DefaultFeatureOn { get; }

        protected Lazy<IMessenger> Messenger => _messenger;

        public abstract Task<bool> IsDigitalCardInstalledAsync();

        public abstract Task OpenDigitalCardAsync(
            bool addPrefixUrl,
            bool ignoreLogout = true);

        public virtual void Dispose()
        {
            Messenger.Value.UnregisterAll(this);
        }

        public async Task<bool> IsDigitalCardFeatureOnAsync()
        {
            return await _configurationService.Value.IsFeatureOnAsync(CardFlags.Digital, DefaultFeatureOn);
        }

        /// <summary>
        /// True only when the stored preference is not DigitalCard and the policy's next-request
        /// date has arrived; cancellation, logout and logged errors all yield false.
        /// </summary>
        public async Task<bool> ShouldRequestCardPreferenceAsync()
        {
            try
            {
                _preferenceTokenSource?.Cancel();
                _preferenceTokenSource = new CancellationTokenSource();

                var preference = await _cacheService.Value.GetAsync<CardPreference?>(
                    StringTable3.Get(62126),
                    FetchCardPreferenceAsync);

                _preferenceTokenSource.Token.ThrowIfCancellationRequested();

                // A member who already chose the digital card is never prompted again.
                if (preference.HasValue && preference.Value == CardPreference.DigitalCard)
                {
                    return false;
                }

                // A null or plastic preference falls through to the per-policy schedule written by
                // SaveCardPreferenceDateAsync.
                var isPolicyDateReached = await CheckPolicyDateAsync();
                _preferenceTokenSource.Token.ThrowIfCancellationRequested();
                return isPolicyDateReached;
            }
            catch (OperationCanceledException) { }
            catch (Exception exception)
            {
                await _exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }

            return false;
        }

        /// <summary>
        /// Null when the session is not ready, no person is logged in, the read is cancelled, or
        /// the cache or API call fails.
        /// </summary>
        public async Task<CardPreference?> GetCardPreferenceAsync()
        {
            if (!await _membershipSession.Value.IsReadyAsync())
            {
                return null;
            }

            var loggedInPersonId = _membershipSession.Value.Membership?.LoggedInPersonId;
            if (loggedInPersonId == null)
            {
                return null;
            }

            try
            {
                _preferenceTokenSource?.Cancel();
                _preferenceTokenSource = new CancellationTokenSource();

                var preference = await _cacheService.Value.GetAsync<CardPreference?>(
                    StringTable3.Get(61207),
                    FetchCardPreferenceAsync);

                _preferenceTokenSource.Token.ThrowIfCancellationRequested();
                return preference;
            }
            catch (OperationCanceledException) { }
            catch (Exception exception)
            {
                await _exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }

            return null;
        }

        /// <summary>
        /// A null preference skips the API update but still goes through the date scheduling, so a
        /// dismissed prompt is postponed as well.
        /// </summary>
        public async Task SetCardPreferenceAsync(
            CardPreference? preference)
        {
            if (!await _membershipSession.Value.IsReadyAsync())
            {
                return;
            }

            var loggedInPersonId = _membershipSession.Value.Membership?.LoggedInPersonId;
            if (loggedInPersonId == null)
            {
                return;
            }

            try
            {
                if (preference.HasValue)
                {
                    await _personApi.Value.UpdateCardPreferencesAsync(
                        loggedInPersonId.Value,
                        preference.Value,
                        CancellationToken.None);
                    // Expires the cached entry under this key once the server accepts the update.
                    await _cacheService.Value.SetExpiredAsync(new[] { StringTable3.Get(61923) });
                }

                // Runs only if the API update did not throw, because an exception jumps straight
                // to the logger.
                await SaveCardPreferenceDateAsync(preference);
            }
            catch (Exception exception)
            {
                await _exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }
        }

        public Task InstallDigitalCardAsync()
        {
            return InstallDigitalCardAsync(CancellationToken.None);
        }

        /// <summary>
        /// No-op defaults that subclasses override; the parameterless overloads forward here with
        /// CancellationToken.None.
        /// </summary>
        public virtual Task InstallDigitalCardAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public Task RefreshAsync()
        {
            return RefreshAsync(CancellationToken.None);
        }

        public virtual Task RefreshAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns an empty list when nothing is stored or the JSON is malformed; a stored literal
        /// null deserializes to null, which OnCardsRefresh guards with ??.
        /// </summary>
        public async Task<List<DigitalCard3>> GetAllDigitalCardsAsync()
        {
            var cards = await _storageService.Value.GetStringAsync(StringTable3.Get(61224));

            if (string.IsNullOrEmpty(cards))
            {
                return new List<DigitalCard3>();
            }

            try
            {
                return JsonConvert.DeserializeObject<List<DigitalCard3>>(cards);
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

        /// <summary>
        /// Unless overridden, the default card is the one held by the membership session.
        /// </summary>
        public virtual Task<DigitalCard3> GetDefaultCardAsync()
        {
            return Task.FromResult<DigitalCard3>(_membershipSession.Value.Card);
        }

        /// <summary>
        /// Overrides that skip the base call leave pending preference reads uncancelled on logout.
        /// </summary>
        protected virtual void OnMemberLoggedOut(object sender, PlainWrapper message)
        {
            _preferenceTokenSource?.Cancel();
        }

        /// <summary>
        /// Cache-miss factory for both preference reads; returns null rather than calling the API
        /// when no person is logged in.
        /// </summary>
        private async Task<CardPreference?> FetchCardPreferenceAsync()
        {
            var loggedInPersonId = _membershipSession.Value.Membership?.LoggedInPersonId;
            if (loggedInPersonId == null)
            {
                return null;
            }

            return await _personApi.Value.GetCardPreferencesAsync(loggedInPersonId.Value, CancellationToken.None);
        }

        /// <summary>
        /// No current policy means no prompt; a policy with no stored date has never been scheduled
        /// and prompts at once. A date of tomorrow returns false, and today or earlier returns
        /// true.
        /// </summary>
        private async Task<bool> CheckPolicyDateAsync()
        {
            var currentPolicy = await _policyService.Value.GetCurrentPolicyAsync();

            if (currentPolicy == null)
            {
                return false;
            }

            var nextRequestDate = await _storageService.Value.GetDateTimeAsync(StringTable3.Get(61057), currentPolicy);

            if (!nextRequestDate.HasValue)
            {
                return true;
            }

            return nextRequestDate.Value <= DateTime.Today;
        }

        private async Task SaveCardPreferenceDateAsync(CardPreference? preference)
        {
            // Choosing digital stores no dates, since ShouldRequestCardPreferenceAsync stops
            // prompting on that preference anyway.
            if (preference.HasValue && preference.Value == CardPreference.DigitalCard)
            {
                return;
            }

            var today = DateTime.Today;
            var policy = await _policyService.Value.GetCurrentPolicyAsync();

            if (policy == null)
            {
                return;
            }

            var firstRequestDate = await _storageService.Value.GetDateTimeAsync(StringTable3.Get(61819), policy);

            // First answer for this policy: today becomes the first-request date, a dismissal
            // (null) asks again tomorrow, and plastic waits six months.
            if (!firstRequestDate.HasValue)
            {
                await _storageService.Value.SaveDateTimeAsync(StringTable3.Get(61819), today, policy);

                if (!preference.HasValue)
                {
                    await _storageService.Value.SaveDateTimeAsync(StringTable3.Get(61711), today.AddDays(1), policy);
                }
                else if (preference.Value == CardPreference.PlasticCard)
                {
                    await _storageService.Value.SaveDateTimeAsync(StringTable3.Get(61711), today.AddMonths(6), policy);
                }

                return;
            }

            // A plastic choice after the first answer always pushes the next request six months
            // out.
            if (preference.HasValue && preference.Value == CardPreference.PlasticCard)
            {
                await _storageService.Value.SaveDateTimeAsync(StringTable3.Get(61711), today.AddMonths(6), policy);
                return;
            }

            // Both dates are midnight values, so TotalDays is a whole number of days.
            var daysSinceFirstRequest = (today - firstRequestDate.Value).TotalDays;

            // Backoff for dismissals: 3 days after the first request asks again in 1 day, 10 days
            // in 7, and 30 days in 14.
            if (daysSinceFirstRequest < 7)
            {
                await _storageService.Value.SaveDateTimeAsync(StringTable3.Get(61711), today.AddDays(1), policy);
            }
            else if (daysSinceFirstRequest < 28)
            {
                await _storageService.Value.SaveDateTimeAsync(StringTable3.Get(61711), today.AddDays(7), policy);
            }
            else
            {
                await _storageService.Value.SaveDateTimeAsync(StringTable3.Get(61711), today.AddDays(14), policy);
            }
        }

        /// <summary>
        /// An async void handler, so any exception other than OperationCanceledException is not
        /// caught here.
        /// </summary>
        private async void OnMembershipChanged(object sender, PairHolder message)
        {
            var policy = message.Second;

            // Both number and suffix are needed to pick the default card, so an incomplete policy
            // changes nothing.
            if (policy is null || policy.MembershipNumber is null || policy.Suffix is null)
            {
                return;
            }

            try
            {
                await _semaphoreSlim.WaitAsync();

                var cardList = await GetAllDigitalCardsAsync();

                if (EnumerableExtensions.IsNullOrEmpty(cardList))
                {
                    return;
                }

                var membershipNumber = message.Second.MembershipNumber.Value;
                var suffix = message.Second.Suffix.Value;
                DigitalCard3 cardToSetAsDefault = null;

                foreach (var card in cardList)
                {
                    // Every card's flag is rewritten; if several cards match, the last one is
                    // passed to SetDefaultCardAsync.
                    card.IsDefault = card.MembershipId == membershipNumber && card.Suffix == suffix;

                    if (card.IsDefault)
                    {
                        cardToSetAsDefault = card;
                    }
                }

                if (cardToSetAsDefault != null)
                {
                    await SetDefaultCardAsync(cardToSetAsDefault);
                }

                // Saved even when nothing matched, which leaves every card with its default flag
                // cleared.
                await SaveCardsAsync(cardList);
            }
            catch (OperationCanceledException) { }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private async void OnCardsRefresh(object sender, HandleHolder message)
        {
            if (message.Connection == null)
            {
                return;
            }

            // A newer refresh cancels this token, which also aborts a wait for the semaphore.
            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;
            // Cancellation during WaitAsync throws without taking the semaphore, so this flag
            // makes sure the finally block releases only what was taken.
            var semaphoreAcquired = false;

            try
            {
                await _semaphoreSlim.WaitAsync(token);
                semaphoreAcquired = true;
                token.ThrowIfCancellationRequested();

                // The stored cards and the current policy load concurrently and are then awaited
                // together.
                var cardsTask = GetAllDigitalCardsAsync();
                var policyTask = _policyService.Value.GetCurrentPolicyAsync(token);

                await Task.WhenAll(cardsTask, policyTask);

                token.ThrowIfCancellationRequested();

                var policy = await policyTask;

                if (policy is null || policy.MembershipNumber is null || policy.Suffix is null)
                {
                    return;
                }

                var allCards = await cardsTask;

                List<DigitalCard3> cardList = allCards ?? new List<DigitalCard3>();

                // Updates cardList in place, so the following save writes the merged list.
                await SyncCardsWithPolicyAsync(cardList, policy, message.Connection);

                token.ThrowIfCancellationRequested();
                await SaveCardsAsync(cardList);
            }
            catch (OperationCanceledException) { }
            finally
            {
                if (semaphoreAcquired)
                {
                    _semaphoreSlim.Release();
                }
            }
        }

        /// <summary>
        /// Matches the incoming card to a stored one by MembershipId and Suffix. A match gets the
        /// incoming display fields; otherwise the incoming card is appended. Its default flag is
        /// set from the policy, and other cards' flags are left as they are.
        /// </summary>
        private async Task SyncCardsWithPolicyAsync(ICollection<DigitalCard3> cards, MembershipRecord policy, DigitalCard3 card)
        {
            var existingCard = cards.FirstOrDefault(x =>
                x.MembershipId == card.MembershipId && x.Suffix == card.Suffix);

            DigitalCard3 cardToSetAsDefault = null;

            if (existingCard != null)
            {
                existingCard.CardNumber = card.CardNumber;
                existingCard.CustomLogoUrl = card.CustomLogoUrl;
                existingCard.CoverType = card.CoverType;
                existingCard.ExpiryDate = card.ExpiryDate;
                existingCard.SecondaryLabel = card.SecondaryLabel;
                existingCard.SecondaryValue = card.SecondaryValue;
                existingCard.IsDefault = card.MembershipId == policy.MembershipNumber && card.Suffix == policy.Suffix;

                if (existingCard.IsDefault)
                {
                    cardToSetAsDefault = existingCard;
                }
            }
            else
            {
                card.IsDefault = card.MembershipId == policy.MembershipNumber && card.Suffix == policy.Suffix;

                if (card.IsDefault)
                {
                    cardToSetAsDefault = card;
                }

                cards.Add(card);
            }

            if (cardToSetAsDefault != null)
            {
                await SetDefaultCardAsync(cardToSetAsDefault);
            }
        }

        /// <summary>
        /// Serializes the whole list and writes it under one storage key, replacing whatever was
        /// stored there.
        /// </summary>
        private async Task SaveCardsAsync(IReadOnlyCollection<DigitalCard3> cards)
        {
            await _storageService.Value.SaveStringAsync(StringTable3.Get(60983), JsonConvert.SerializeObject(cards));
        }
    }
}
