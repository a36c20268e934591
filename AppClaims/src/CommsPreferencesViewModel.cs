/*
 * Builds and edits a member's communication preferences: it loads preference metadata (cached) and
 * the signed-in person's contact info, then sorts each metadata code into marketing, essential or
 * other topics, in that order of precedence. Toggling a marketing topic restarts a half-second
 * one-shot timer, and when it fires only the marketing topics that differ from the stored values
 * are submitted; a failed submit rebuilds the lists from stored values. Messenger messages trigger
 * rebuilds, member reloads or member clearing. Shared flags coordinate the paths: isLoading
 * silences analytics during the initial load, isSaving makes idle rebuilds skip, and
 * rebuildSemaphore lets one rebuild run at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Refit;

namespace App.Claims
{
    public sealed class CommsPreferencesViewModel : ValidatableModel<CommsPreferencesViewModel>, ISelectableMembers, INotifyPropertyChanged
    {
        public const string SettingsKey = "settings.commspref";
        private const string GlobalMarketingAuthorityId = "GlobalMarketingAuthority";

        /// <summary>
        /// Static, so saves from every instance of this view model are serialised against each
        /// other, not just saves from one instance.
        /// </summary>
        private static readonly AsyncLock SaveLock = new AsyncLock();
        /// <summary>
        /// Debounce interval: each subscription change pushes the due time out again, so several
        /// toggles within 0.5 s lead to one save after the last toggle.
        /// </summary>
        private static readonly TimeSpan SaveDelay = TimeSpan.FromSeconds(0.5);

        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IMembershipApi> membershipApi;
        private readonly Lazy<IPersonContactInfo> personContactInfo;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<ICacheService2> cacheService;
        private readonly Lazy<ISystemApi> systemApi;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IMessenger> messenger;
        /// <summary>
        /// Created with only a callback, so it stays idle until Change gives it a due time; it is
        /// always re-armed as one-shot (infinite period).
        /// </summary>
        private readonly Timer saveTimer;
        /// <summary>
        /// Count of 1 lets only one RebuildTopicsAsync compute and apply lists at a time; later
        /// callers wait their turn.
        /// </summary>
        private readonly SemaphoreSlim rebuildSemaphore = new SemaphoreSlim(1);
        private readonly ObservableCollection<PersonDetails> members = new ObservableCollection<PersonDetails>();
        private readonly NotifyingCollection<MarketingPreference> marketingTopics = new NotifyingCollection<MarketingPreference>();
        private readonly ObservableCollection<CommPrefEssentialSetting> essentialTopics = new ObservableCollection<CommPrefEssentialSetting>();
        private readonly NotifyingCollection<OtherTopicsPreference> otherTopics = new NotifyingCollection<OtherTopicsPreference>();

        /// <summary>
        /// True while RunInitialLoadAsync runs; analytics logging is skipped while it is set.
        /// </summary>
        private bool isLoading;
        private bool isSubscribedToAllMarketingTopics;
        private bool showAuthorityMessage;
        private PersonDetails selectedPerson;
        private RelayCommand<CommPrefEssentialSetting> goToEssentialTopicCommand;
        private RelayCommand<OtherTopicsPreference> goToOtherTopicCommand;
        private RelayCommand optOutOfClaimsDataCommand;
        private RelayCommand goToUpdateContactsCommand;
        /// <summary>
        /// Set for the whole of a save; RebuildTopicsIfIdleAsync drops requests while it is true,
        /// and a second timer tick re-arms the timer instead of saving.
        /// </summary>
        private bool isSaving;
        /// <summary>
        /// Captured once during the initial load; AddEssentialTopic reads them to disable contact
        /// types the person cannot receive.
        /// </summary>
        private bool hasNoEmail;
        private bool hasNoAddress;

        public CommsPreferencesViewModel(
            Lazy<ICacheService2> cacheService,
            Lazy<INavigationService> navigationService,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IMembershipApi> membershipApi,
            Lazy<IPersonContactInfo> personContactInfo,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<ISystemApi> systemApi,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
        {
            this.personContactInfo = personContactInfo;
            this.navigationService = navigationService;
            this.userFeedbackService = userFeedbackService;
            this.membershipSession = membershipSession;
            this.membershipApi = membershipApi;
            this.analyticsService = analyticsService;
            this.exceptionLogger = exceptionLogger;
            this.cacheService = cacheService;
            this.systemApi = systemApi;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;

            // Handlers are attached before the initial load starts, so the first fill of the
            // collections already updates the all-subscribed flag.
            this.MarketingTopics.CollectionChanged += this.OnMarketingTopicsCollectionChanged;
            this.MarketingTopics.ItemPropertyChanged += this.OnMarketingTopicPropertyChanged;
            this.OtherTopics.ItemPropertyChanged += this.OnOtherTopicPropertyChanged;

            // Registered with this as recipient; Dispose unregisters each of the three message
            // types.
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<FlaggedEntry>(this.messenger.Value, this, this.OnFlaggedEntry);
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<MembershipState>(this.messenger.Value, this, this.OnRefreshRequested);
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<PlainWrapper>(this.messenger.Value, this, this.OnPersonChanged);

            this.saveTimer = new Timer(this.OnSaveTimerElapsed);
            // Runs on the thread pool, so the constructor returns with empty collections and they
            // fill in later.
            Task.Run(() => this.RunInitialLoadAsync());
        }

        /// <summary>
        /// Gets the members that can be selected.
        /// </summary>
        public ObservableCollection<PersonDetails> Members
        {
            get { return this.members; }
        }

        /// <summary>
        /// Gets the marketing topics.
        /// </summary>
        public NotifyingCollection<MarketingPreference> MarketingTopics
        {
            get { return this.marketingTopics; }
        }

        /// <summary>
        /// Gets the essential information topics.
        /// </summary>
        public ObservableCollection<CommPrefEssentialSetting> EssentialTopics
        {
            get { return this.essentialTopics; }
        }

        /// <summary>
        /// Gets the other topics.
        /// </summary>
        public NotifyingCollection<OtherTopicsPreference> OtherTopics
        {
            get { return this.otherTopics; }
        }

        /// <summary>
        /// Gets the command that opens an essential topic.
        /// </summary>
        public RelayCommand<CommPrefEssentialSetting> GoToEssentialTopicCommand
        {
            // Created on first access and cached in the field, so bindings always get the same
            // command instance.
            get => this.goToEssentialTopicCommand ??= new RelayCommand<CommPrefEssentialSetting>(this.GoToEssentialTopic);
        }

        /// <summary>
        /// Gets the command that opens another topic.
        /// </summary>
        public RelayCommand<OtherTopicsPreference> GoToOtherTopicCommand
        {
            get => this.goToOtherTopicCommand ??= new RelayCommand<OtherTopicsPreference>(this.GoToOtherTopic);
        }

        /// <summary>
        /// Gets the command that opts out of the use of claims data.
        /// </summary>
        public RelayCommand OptOutOfClaimsData
        {
            get => this.optOutOfClaimsDataCommand ??= new RelayCommand(this.OptOutOfClaimsDataAction);
        }

        /// <summary>
        /// Gets the command that opens the contact details update.
        /// </summary>
        public RelayCommand GoToUpdateContactsCommand
        {
            get => this.goToUpdateContactsCommand ??= new RelayCommand(this.GoToUpdateContacts);
        }

        /// <summary>
        /// Gets or sets the selected person.
        /// </summary>
        public PersonDetails SelectedPerson
        {
            get => this.selectedPerson;
            set => this.SetProperty(ref this.selectedPerson, value, StringTable3.Get(22964));
        }

        /// <summary>
        /// Gets or sets a value indicating whether all marketing topics are subscribed.
        /// </summary>
        public bool IsSubscribedToAllMarketingTopics
        {
            get => this.isSubscribedToAllMarketingTopics;
            set
            {
                // SetProperty returns false when the value is unchanged, so re-assigning the same
                // value neither touches the topics nor logs analytics.
                if (!this.SetProperty(ref this.isSubscribedToAllMarketingTopics, value, StringTable3.Get(22871)))
                {
                    return;
                }

                // Each topic change raises OnMarketingTopicPropertyChanged, which writes the
                // backing field rather than this setter, so there is no recursion; it also
                // restarts the save timer.
                this.SetAllMarketingTopics(value);
                if (!this.isLoading)
                {
                    this.LogAllMarketingTopicsEvent(value);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the authority message is shown.
        /// </summary>
        public bool ShowAuthorityMessage
        {
            get => this.showAuthorityMessage;
            private set => this.SetProperty(ref this.showAuthorityMessage, value, StringTable3.Get(22838));
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The timer is disposed before handlers are detached and the topic lists cleared.
            this.saveTimer.Dispose();
            this.MarketingTopics.CollectionChanged -= this.OnMarketingTopicsCollectionChanged;
            this.MarketingTopics.ItemPropertyChanged -= this.OnMarketingTopicPropertyChanged;
            this.MarketingTopics.Clear();
            this.OtherTopics.ItemPropertyChanged -= this.OnOtherTopicPropertyChanged;
            this.OtherTopics.Clear();
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Unregister<FlaggedEntry>(this.messenger.Value, this);
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Unregister<MembershipState>(this.messenger.Value, this);
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Unregister<PlainWrapper>(this.messenger.Value, this);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Async void because it is a messenger callback; only messages with HasCompleteSuffix set
        /// cause the member list to be cleared and then reloaded.
        /// </summary>
        private async void OnRefreshRequested(object recipient, MembershipState message)
        {
            if (!message.HasCompleteSuffix)
            {
                return;
            }

            await this.ClearMembersAsync();
            await this.LoadSelectedPersonAsync();
        }

        /// <summary>
        /// Only clears the members; nothing here reloads them.
        /// </summary>
        private async void OnPersonChanged(object recipient, PlainWrapper message)
        {
            await this.ClearMembersAsync();
        }

        private async Task ClearMembersAsync()
        {
            // The member list and selected person are bound to the UI, so they are changed on the
            // main thread.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.ClearMembers);
        }

        private async Task RunInitialLoadAsync()
        {
            try
            {
                // The wait indicator is dismissed in finally, so it closes even if loading throws,
                // and the unset-value check still runs after it.
                await this.userFeedbackService.Value.ShowWaitAsync();
                this.isLoading = true;
                // Contact availability is read before the rebuild because AddEssentialTopic uses
                // these flags.
                this.hasNoEmail = this.personContactInfo.Value.HasNoEmail;
                this.hasNoAddress = this.personContactInfo.Value.HasNoAddress;
                await this.LoadSelectedPersonAsync();
                // Goes through the idle check, so a save already in progress skips this first
                // build.
                await this.RebuildTopicsIfIdleAsync();
                this.isLoading = false;
            }
            finally
            {
                await this.userFeedbackService.Value.DismissWaitAsync();
                // Runs after the indicator is gone, showing an error when any essential topic has
                // no value.
                await this.ShowCommsErrorIfUnsetAsync();
            }
        }

        private void OnFlaggedEntry(object recipient, FlaggedEntry message)
        {
            // Fire-and-forget on the thread pool; the handler returns at once.
            Task.Run(() => this.RebuildTopicsIfIdleAsync());
        }

        private async Task RebuildTopicsIfIdleAsync()
        {
            // Requests made during a save are dropped, not queued; a failed save calls
            // RebuildTopicsAsync itself.
            if (this.isSaving)
            {
                return;
            }

            await this.RebuildTopicsAsync();
        }

        private async Task RebuildTopicsAsync()
        {
            // The new lists are built off the main thread and only applied to the bound
            // collections in finally.
            var marketing = new List<MarketingPreference>();
            var essentials = new List<CommPrefEssentialSetting>();
            var others = new List<OtherTopicsPreference>();
            var shouldApply = false;

            try
            {
                // Waited inside try so the finally below releases it on every path, including the
                // early return and exceptions.
                await this.rebuildSemaphore.WaitAsync();

                // The loader runs only when the cache has no entry; it returns null for an empty
                // result, which the next check treats as nothing to build.
                var metadata = await this.cacheService.Value.GetAsync<IList<CodeSet>>(StringTable3.Get(20048), this.LoadCommsPrefMetadataAsync);
                if (metadata == null || !metadata.Any())
                {
                    // Returning here leaves shouldApply false, so the current collections stay as
                    // they are.
                    return;
                }

                foreach (var codeSet in metadata)
                {
                    // Each code goes to the first source that has it: marketing topics, then
                    // essential information (both matched on TopicId as a string, e.g. code "12"
                    // matches TopicId 12), then service settings by SettingType. A code found in
                    // none is dropped.
                    foreach (var code in codeSet.Codes)
                    {
                        var marketingTopic = this.personContactInfo.Value.MarketingTopics?.FirstOrDefault(x => x.TopicId.ToString() == code);
                        if (marketingTopic != null)
                        {
                            this.AddMarketingTopic(codeSet, code, marketingTopic, marketing);
                            continue;
                        }

                        var essentialTopic = this.personContactInfo.Value.EssentialInformation?.FirstOrDefault(x => x.TopicId.ToString() == code);
                        if (essentialTopic != null)
                        {
                            this.AddEssentialTopic(codeSet, code, essentialTopic, essentials);
                            continue;
                        }

                        var serviceSetting = this.personContactInfo.Value.ServiceCommunications?.ServiceSettings?.FirstOrDefault(x => x.SettingType == code);
                        if (serviceSetting != null)
                        {
                            this.AddOtherTopic(codeSet, serviceSetting, others);
                        }
                    }
                }

                // Only reached after the whole loop, so an exception part way through applies
                // nothing and propagates after the semaphore is released.
                shouldApply = true;
            }
            finally
            {
                if (shouldApply)
                {
                    // Differences are worked out before switching to the main thread; a list that
                    // compares equal is left alone so its bound view is not reset.
                    var marketingChanged = !marketing.SequenceEqual(this.MarketingTopics);
                    var essentialsChanged = !essentials.SequenceEqual(this.EssentialTopics);
                    var othersChanged = !others.SequenceEqual(this.OtherTopics);

                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        if (essentialsChanged)
                        {
                            this.EssentialTopics.Clear();
                            foreach (var topic in essentials)
                            {
                                this.EssentialTopics.Add(topic);
                            }
                        }

                        if (marketingChanged)
                        {
                            // Clearing and refilling the marketing topics raises
                            // CollectionChanged, which recomputes the "all subscribed" flag
                            // through its backing field.
                            this.MarketingTopics.Clear();
                            foreach (var topic in marketing)
                            {
                                this.MarketingTopics.Add(topic);
                            }
                        }

                        if (othersChanged)
                        {
                            this.OtherTopics.Clear();
                            foreach (var topic in others)
                            {
                                this.OtherTopics.Add(topic);
                            }
                        }
                    });
                }

                // Released after the main-thread apply has completed, so the next rebuild sees the
                // applied collections.
                this.rebuildSemaphore.Release();
            }
        }

        private void AddMarketingTopic(CodeSet codeSet, string code, CommunicationTopic topic, IList<MarketingPreference> target)
        {
            // The metadata name wins over the topic's own name; the stored OptIn becomes the
            // initial subscription.
            var preference = new MarketingPreference
            {
                Id = code,
                Title = codeSet.Name ?? topic.TopicName,
                Description = codeSet.Description,
                IsSubscribed = topic.OptIn
            };
            target.Add(preference);
        }

        private void AddEssentialTopic(CodeSet codeSet, string code, CommunicationTopic topic, IList<CommPrefEssentialSetting> target)
        {
            // Contact types the person cannot use are disabled: no address adds Postal, no email
            // adds Email, and both missing gives [Postal, Email].
            var disabledValues = new List<CommPrefContactType?>();
            if (this.hasNoAddress)
            {
                disabledValues.Add(CommPrefContactType.Postal);
            }

            if (this.hasNoEmail)
            {
                disabledValues.Add(CommPrefContactType.Email);
            }

            var setting = new CommPrefEssentialSetting(this.personContactInfo, this.userFeedbackService, this.analyticsService, this.navigationService, this.mainThreadDispatcher)
            {
                Id = code,
                Title = codeSet.Name ?? topic.TopicName,
                Description = codeSet.Description,
                DisabledValues = disabledValues.ToArray()
            };

            // Without a stored contact preference the setting gets no initial value, which
            // ShowCommsErrorIfUnsetAsync later detects.
            if (topic.ContactPreference.HasValue)
            {
                setting.SetInitialValue(topic.ContactPreference);
            }

            target.Add(setting);
        }

        private void AddOtherTopic(CodeSet codeSet, ServiceSetting serviceSetting, ICollection<OtherTopicsPreference> target)
        {
            // Id comes from SettingType, which equals the matched code.
            var preference = new OtherTopicsPreference(this.personContactInfo, this.userFeedbackService, this.analyticsService, this.mainThreadDispatcher)
            {
                Id = serviceSetting.SettingType,
                Title = codeSet.Name ?? serviceSetting.SettingName,
                Description = codeSet.Description
            };
            preference.SetInitialValue(serviceSetting.OptIn);
            target.Add(preference);
        }

        private async Task LoadSelectedPersonAsync()
        {
            // With no membership nothing is loaded and the member list is left unchanged.
            var membership = this.membershipSession.Value.Membership;
            if (membership == null)
            {
                return;
            }

            // Completed at the end of the main-thread block and awaited after it, so callers
            // continue only once the member and flag are set.
            var completion = new TaskCompletionSource<bool>();
            var person = membership.LoggedInPerson.ToPersonSummary();

            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                // The list is reset to hold exactly the logged-in person, who also becomes the
                // selection.
                this.Members.Clear();
                this.Members.Add(person);
                this.SelectedPerson = person;
                this.ShowAuthorityMessage = this.personContactInfo.Value.ShowAuthorityMessage;
                completion.SetResult(true);
            });

            await completion.Task;
        }

        private void SetAllMarketingTopics(bool subscribed)
        {
            // Each assignment that changes a value raises the item property handler, which also
            // re-arms the save timer.
            foreach (var topic in this.MarketingTopics)
            {
                topic.IsSubscribed = subscribed;
            }
        }

        private void OnMarketingTopicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is not MarketingPreference topic)
            {
                return;
            }

            // Analytics is logged for any property change on a topic, not only the subscription
            // change handled below.
            if (!this.isLoading)
            {
                this.LogMarketingTopicEvent(topic.Title, topic.IsSubscribed);
            }

            // Only a change to this property recomputes the all-subscribed flag, re-arms the save
            // timer and checks the opt-in setting.
            if (e.PropertyName == StringTable3.Get(22714))
            {
                // If the changed topic is now unsubscribed the result is false without scanning
                // the rest; otherwise every topic must be subscribed.
                var allSubscribed = topic.IsSubscribed && this.MarketingTopics.All(x => x.IsSubscribed);
                // Writes the backing field through SetProperty, so the UI is notified without
                // running the public setter, which would re-apply the value to every topic.
                this.SetProperty(ref this.isSubscribedToAllMarketingTopics, allSubscribed, StringTable3.Get(23520));
                // Restarts the one-shot countdown: the save runs SaveDelay after the latest
                // change.
                this.saveTimer.Change(SaveDelay, Timeout.InfiniteTimeSpan);
                this.EnsureOptInWhenMarketingSubscribed();
            }
        }

        private void OnMarketingTopicsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Move is excluded because reordering cannot change whether all topics are subscribed.
            // After a clear the list is empty and All returns true, so the flag reads true until
            // items are added.
            if (e.Action == NotifyCollectionChangedAction.Add
                || e.Action == NotifyCollectionChangedAction.Remove
                || e.Action == NotifyCollectionChangedAction.Replace
                || e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.SetProperty(ref this.isSubscribedToAllMarketingTopics, this.MarketingTopics.All(x => x.IsSubscribed), StringTable3.Get(22871));
            }
        }

        private void GoToEssentialTopic(CommPrefEssentialSetting setting)
        {
            this.navigationService.Value.NavigateTo(StringTable3.Get(23456), setting);
        }

        private void GoToOtherTopic(OtherTopicsPreference preference)
        {
            // Disabled preferences do not open a page.
            if (!preference.IsEnabled)
            {
                return;
            }

            this.navigationService.Value.NavigateTo(StringTable3.Get(23407), preference);
        }

        private void OptOutOfClaimsDataAction()
        {
            // The confirmation is queued on the main thread without waiting, the request runs
            // separately on the thread pool, and the analytics event is logged right away whatever
            // the request's outcome.
            this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(this.ShowOptOutConfirmation);
            Task.Run(() => this.SubmitOptOutAsync());
            this.analyticsService.Value.LogEvent(StringTable.Text244, null, false, false, null);
        }

        private void LogAllMarketingTopicsEvent(bool subscribed)
        {
            // The event name follows the new state; the single parameter carries a fixed value
            // rather than a topic name.
            this.analyticsService.Value.LogEvent(
                subscribed ? StringTable.Text245 : StringTable.Text246,
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text249, StringTable.Text250) },
                false,
                false,
                null);
        }

        private void LogMarketingTopicEvent(string title, bool subscribed)
        {
            // The topic title is camel-cased to serve as the event parameter value.
            var topicName = TextFormatter.ToCamelCase(title);
            this.analyticsService.Value.LogEvent(
                subscribed ? StringTable.Text245 : StringTable.Text246,
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text249, topicName) },
                false,
                false,
                null);
        }

        private void OnSaveTimerElapsed(object state)
        {
            // The timer callback runs on a thread-pool thread; the save is started as a separate
            // task.
            Task.Run(() => this.SaveCommsPreferencesAsync());
        }

        private async Task SaveCommsPreferencesAsync()
        {
            // A tick during a running save re-arms the timer, so changes made meanwhile are saved
            // after the current save ends.
            if (this.isSaving)
            {
                this.saveTimer.Change(SaveDelay, Timeout.InfiniteTimeSpan);
                return;
            }

            this.isSaving = true;
            try
            {
                var succeeded = true;
                using (await SaveLock.LockAsync())
                {
                    var preferences = new CommunicationPreferences { MarketingTopics = new List<CommunicationTopic>() };
                    foreach (var topic in this.MarketingTopics)
                    {
                        // Only topics whose subscription differs from the stored value, or that
                        // have no stored entry, are sent. Example: stored OptIn true and switch
                        // now off gives one entry with OptIn false. Ids parse as int because they
                        // came from matching TopicId.ToString().
                        var existing = this.personContactInfo.Value.MarketingTopics.FirstOrDefault(x => x.TopicId.ToString() == topic.Id);
                        if (existing == null || existing.OptIn != topic.IsSubscribed)
                        {
                            preferences.MarketingTopics.Add(new CommunicationTopic
                            {
                                TopicId = int.Parse(topic.Id),
                                OptIn = topic.IsSubscribed,
                                ContactPreference = CommPrefContactType.Email
                            });
                        }
                    }

                    if (!preferences.MarketingTopics.Any())
                    {
                        // Nothing differs from the stored values, so no request is made; leaving
                        // the using block releases the lock.
                        return;
                    }

                    try
                    {
                        await this.personContactInfo.Value.SubmitCommsPrefAsync(preferences);
                    }
                    catch (ApiException)
                    {
                        // Only ApiException is handled here; any other exception propagates, and
                        // the outer finally still clears isSaving.
                        succeeded = false;
                    }
                    finally
                    {
                        if (!succeeded)
                        {
                            this.userFeedbackService.Value.ShowSnackBar(AppResources.GenericServerError, SnackBarStyle.Default, null, null, false);
                        }
                    }
                }

                if (succeeded)
                {
                    return;
                }

                // After a failure the topics are rebuilt from stored values, undoing the user's
                // toggles; this call skips the idle check because isSaving is still true. The
                // timer is then stopped so no pending save replays the rejected state.
                await this.RebuildTopicsAsync();
                this.saveTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }
            finally
            {
                this.isSaving = false;
            }
        }

        private async Task ShowCommsErrorIfUnsetAsync()
        {
            // True when any essential topic has no value; the null-conditional and ?? false also
            // cover a null collection.
            if (this.EssentialTopics?.Any(x => !x.Value.HasValue) ?? false)
            {
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.ShowCommsErrorAsync);
            }
        }

        private void EnsureOptInWhenMarketingSubscribed()
        {
            // Nothing to enforce unless at least one marketing topic is subscribed.
            if (!this.MarketingTopics.Any(x => x.IsSubscribed))
            {
                return;
            }

            // If an other topic with this table-defined Id exists, subscribing to marketing forces
            // it on; if none exists nothing happens.
            var optInTopic = this.OtherTopics.FirstOrDefault(x => x.Id == StringTable3.Get(23173));
            if (optInTopic != null)
            {
                optInTopic.Value = true;
            }
        }

        private void OnOtherTopicPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            if (sender is not OtherTopicsPreference preference)
            {
                return;
            }

            // Only one other topic, identified by a table-defined Id, drives the marketing topics.
            if (preference.Id != StringTable3.Get(23305))
            {
                return;
            }

            // Switching it off unsubscribes every marketing topic.
            if (!preference.Value)
            {
                this.SetAllMarketingTopics(false);
                return;
            }

            // Switching it on leaves an existing selection untouched and subscribes all only when
            // none was subscribed.
            if (this.MarketingTopics.Any(x => x.IsSubscribed))
            {
                return;
            }

            this.SetAllMarketingTopics(true);
        }

        private void GoToUpdateContacts()
        {
            this.navigationService.Value.NavigateTo(StringTable3.Get(23312));
        }

        private async Task<IList<CodeSet>> LoadCommsPrefMetadataAsync()
        {
            // An empty or null response is turned into null so RebuildTopicsAsync stops without
            // building topics.
            var metadata = await this.systemApi.Value.GetCommsPrefMetadataAsync(CancellationToken.None);
            if (metadata != null && metadata.Any())
            {
                return metadata;
            }

            return null;
        }

        private void ClearMembers()
        {
            this.Members.Clear();
            // The selection is cleared together with the list so it never points at a person no
            // longer listed.
            this.SelectedPerson = null;
        }

        /// <summary>
        /// Async void because it is queued as a main-thread action without being awaited.
        /// </summary>
        private async void ShowOptOutConfirmation()
        {
            await this.userFeedbackService.Value.ShowMessage(AppResources.OptOutAlertConfirmationMessage, AppResources.CommPrefOptOutSwitchLabel);
        }

        private async Task SubmitOptOutAsync()
        {
            try
            {
                // Missing ids become 0 through GetValueOrDefault; an ApiException is logged rather
                // than shown to the user.
                await this.membershipApi.Value.OptOutOfUsingClaimsDataAsync(
                    this.membershipSession.Value.MembershipId.GetValueOrDefault(),
                    this.membershipSession.Value.Membership.LoggedInPersonId.GetValueOrDefault(),
                    CancellationToken.None);
            }
            catch (ApiException ex)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }
        }

        private Task ShowCommsErrorAsync()
        {
            // Called on the main thread through ShowCommsErrorIfUnsetAsync.
            return this.userFeedbackService.Value.ShowMessage(AppResources.CommsErrorMessage, AppResources.CommsErrorTitle);
        }
    }
}
