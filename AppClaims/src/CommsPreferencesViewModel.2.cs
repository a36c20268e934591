/*
 * Loads the logged-in person and their communication-preference topics, sorts the topics into
 * marketing, essential and other lists, and sends marketing switch changes to the server after a
 * short debounce. The constructor hooks the collection and item handlers, registers three
 * messenger handlers, creates an idle timer and starts RunLoadAsync on the thread pool.
 * LoadTopicsAsync builds snapshot lists from cached topic metadata and stored preferences under
 * loadLock, then swaps only the changed lists into the bound collections on the main thread. Each
 * marketing switch change re-arms the timer, and SubmitPendingChangesAsync then sends the topics
 * that differ from the stored preferences. The isLoading and isSubmitting flags are shared by
 * these paths to hold back analytics during the first load and to skip reloads while a submission
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using Refit;

namespace App.Claims
{
    public sealed class CommsPreferencesViewModel : ViewModelBase<CommsPreferencesViewModel>, IActivatable,
        INotifyPropertyChanged
    {
        public const string SettingsKey = "settings.commspref";
        private const string GlobalMarketingAuthorityKey = "GlobalMarketingAuthority";

        /// <summary>
        /// Static, so submissions from every instance of this view model are serialized, not just
        /// those of one screen.
        /// </summary>
        private static readonly AsyncLockProvider submitLock = new AsyncLockProvider();

        /// <summary>
        /// Each dependency is resolved on its first Value access, not when the view model is built.
        /// </summary>
        private readonly System.Lazy<NavigationService> navigationService;
        private readonly System.Lazy<IExtendedDialogService> dialogService;
        private readonly System.Lazy<MembershipService> membershipService;
        private readonly System.Lazy<global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi> membershipApi;
        private readonly System.Lazy<IContactDetails> contactDetails;
        private readonly System.Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly System.Lazy<global::Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService> loggingService;
        private readonly System.Lazy<ICacheService> cacheService;
        private readonly System.Lazy<global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi> systemApi;
        private readonly System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly System.Lazy<global::Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessenger> messenger;
        /// <summary>
        /// Used as a one-shot debounce: each Change call moves the single due time forward, and the
        /// period is always infinite.
        /// </summary>
        private readonly System.Threading.Timer submitTimer;
        /// <summary>
        /// A count of one lets only one LoadTopicsAsync build and apply snapshots at a time; the
        /// first load, person-changed reloads and failure reloads can overlap.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim loadLock = new System.Threading.SemaphoreSlim(1);
        /// <summary>
        /// True during RunLoadAsync, so switch changes raised while data is applied are not logged
        /// as user opt-ins or opt-outs.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Backing field for the master switch; some paths write it through SetProperty directly so
        /// the new value is not pushed to every topic.
        /// </summary>
        private bool isSubscribedToAllMarketingTopics;
        private bool showAuthorityMessage;
        private PersonDetails selectedPerson;

        private readonly ObservableCollection<PersonDetails> members =
            new ObservableCollection<PersonDetails>();

        private readonly PropertyNotifyingCollection<MarketingPreference> marketingTopics =
            new PropertyNotifyingCollection<MarketingPreference>();

        private readonly ObservableCollection<EssentialContactPreference> essentialTopics =
            new ObservableCollection<EssentialContactPreference>();

        private readonly PropertyNotifyingCollection<OtherTopicsPreference> otherTopics =
            new PropertyNotifyingCollection<OtherTopicsPreference>();

        /// <summary>
        /// Example: a master-switch flip that changes five topics re-arms the timer five times,
        /// giving one submission half a second after the last change.
        /// </summary>
        private static readonly TimeSpan SubmitDelay = TimeSpan.FromSeconds(0.5);
        private CommunityToolkit.Mvvm.Input.RelayCommand<EssentialContactPreference> goToEssentialTopicCommand;
        private CommunityToolkit.Mvvm.Input.RelayCommand<OtherTopicsPreference> goToOtherTopicCommand;
        private CommunityToolkit.Mvvm.Input.RelayCommand optOutOfClaimsData;
        private CommunityToolkit.Mvvm.Input.RelayCommand goToUpdateContactsCommand;
        private bool isSubmitting;
        private bool hasNoEmail;
        private bool hasNoAddress;

        /// <summary>
        /// Handlers are attached before the background load starts, so the snapshot swap in
        /// LoadTopicsAsync already updates the master switch.
        /// </summary>
        public CommsPreferencesViewModel(
            System.Lazy<ICacheService> cacheService,
            System.Lazy<NavigationService> navigationService,
            System.Lazy<IExtendedDialogService> dialogService,
            System.Lazy<MembershipService> membershipService,
            System.Lazy<
                global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi> membershipApi,
            System.Lazy<IContactDetails> contactDetails,
            System.Lazy<IAnalyticsTracker> analyticsTracker,
            System.Lazy<
                    global::Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService>
                loggingService,
            System.Lazy<global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi>
                systemApi, System.Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            System.Lazy<
                    global::Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessenger>
                messenger)
        {
            this.contactDetails = contactDetails;
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.membershipService = membershipService;
            this.membershipApi = membershipApi;
            this.analyticsTracker = analyticsTracker;
            this.loggingService = loggingService;
            this.cacheService = cacheService;
            this.systemApi = systemApi;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;

            MarketingTopics.CollectionChanged += OnMarketingTopicsCollectionChanged;
            MarketingTopics.ItemPropertyChanged += OnMarketingTopicPropertyChanged;
            OtherTopics.ItemPropertyChanged += OnOtherTopicPropertyChanged;

            // Dispose unregisters these three message types for this instance.
            this.messenger.Value.Register<PersonChangedMessage>(this, OnPersonChanged);
            this.messenger.Value.Register<RefreshRequestedMessage>(this, OnRefreshRequested);
            this.messenger.Value.Register<AuthorityChangedMessage>(this, OnAuthorityChanged);

            // Created with only a callback, so the timer stays idle until
            // OnMarketingTopicPropertyChanged calls Change.
            submitTimer = new System.Threading.Timer(OnSubmitTimerElapsed);

            // Not awaited, so the constructor returns before any data is loaded.
            System.Threading.Tasks.Task.Run(RunLoadAsync);
        }

        public ObservableCollection<PersonDetails> Members
        {
            get { return members; }
        }

        public PropertyNotifyingCollection<MarketingPreference> MarketingTopics
        {
            get { return marketingTopics; }
        }

        public ObservableCollection<EssentialContactPreference> EssentialTopics
        {
            get { return essentialTopics; }
        }

        public PropertyNotifyingCollection<OtherTopicsPreference> OtherTopics
        {
            get { return otherTopics; }
        }

        /// <summary>
        /// Each command is created on the first read of its property and reused afterwards.
        /// </summary>
        public CommunityToolkit.Mvvm.Input.RelayCommand<EssentialContactPreference>
            GoToEssentialTopicCommand => goToEssentialTopicCommand ??=
            new global::CommunityToolkit.Mvvm.Input.RelayCommand<EssentialContactPreference>(GoToEssentialTopic);

        public CommunityToolkit.Mvvm.Input.RelayCommand<OtherTopicsPreference>
            GoToOtherTopicCommand
            => goToOtherTopicCommand ??=
                new global::CommunityToolkit.Mvvm.Input.RelayCommand<OtherTopicsPreference>(
                    GoToOtherTopic);

        public CommunityToolkit.Mvvm.Input.RelayCommand OptOutOfClaimsData => optOutOfClaimsData ??=
            new global::CommunityToolkit.Mvvm.Input.RelayCommand(OptOutOfClaims);

        public CommunityToolkit.Mvvm.Input.RelayCommand GoToUpdateContactsCommand =>
            goToUpdateContactsCommand ??=
                new global::CommunityToolkit.Mvvm.Input.RelayCommand(GoToUpdateContacts);

        public PersonDetails SelectedPerson
        {
            get { return selectedPerson; }
            set { SetProperty(ref selectedPerson, value, ResourceStrings.GetString(6871)); }
        }

        /// <summary>
        /// Setting the master switch pushes the value to every marketing topic; each topic change
        /// then goes through OnMarketingTopicPropertyChanged, which logs per topic and re-arms the
        /// submit timer.
        /// </summary>
        public bool IsSubscribedToAllMarketingTopics
        {
            get { return isSubscribedToAllMarketingTopics; }
            set
            {
                // SetProperty returns false when the value is unchanged, so setting the same value
                // touches no topic and logs nothing.
                if (!SetProperty(ref isSubscribedToAllMarketingTopics, value, ResourceStrings.GetString(7026)))
                {
                    return;
                }

                SetAllMarketingSubscriptions(value);
                if (!isLoading)
                {
                    LogAllMarketingTopicsEvent(value);
                }
            }
        }

        /// <summary>
        /// Copied from the contact details each time LoadLoggedInPersonAsync runs.
        /// </summary>
        public bool ShowAuthorityMessage
        {
            get { return showAuthorityMessage; }
            private set { SetProperty(ref showAuthorityMessage, value, ResourceStrings.GetString(7059)); }
        }

        /// <summary>
        /// Disposing the timer stops further debounce callbacks, but a submission already started
        /// is not cancelled here. The handlers are removed before Clear, so clearing does not
        /// recompute the master switch.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            submitTimer.Dispose();
            MarketingTopics.CollectionChanged -= OnMarketingTopicsCollectionChanged;
            MarketingTopics.ItemPropertyChanged -= OnMarketingTopicPropertyChanged;
            MarketingTopics.Clear();
            OtherTopics.ItemPropertyChanged -= OnOtherTopicPropertyChanged;
            OtherTopics.Clear();
            messenger.Value.Unregister<PersonChangedMessage>(this);
            messenger.Value.Unregister<RefreshRequestedMessage>(this);
            messenger.Value.Unregister<AuthorityChangedMessage>(this);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears and then reloads only the logged-in person; the topic lists are left as they are.
        /// </summary>
        private async void OnRefreshRequested(object sender, RefreshRequestedMessage message)
        {
            if (!message.ShouldRefresh)
            {
                return;
            }

            await ClearMembersAsync();
            await LoadLoggedInPersonAsync();
        }

        /// <summary>
        /// Clears the person list and selection without loading anything back.
        /// </summary>
        private async void OnAuthorityChanged(object sender, AuthorityChangedMessage message)
        {
            await ClearMembersAsync();
        }

        /// <summary>
        /// Members and SelectedPerson are bound to the view, so the clear is marshalled to the main
        /// thread.
        /// </summary>
        private async System.Threading.Tasks.Task ClearMembersAsync()
        {
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(ClearMembers);
        }

        /// <summary>
        /// The wait dialog is shown first and dismissed in finally, so it closes even if loading
        /// throws.
        /// </summary>
        private async System.Threading.Tasks.Task RunLoadAsync()
        {
            try
            {
                await dialogService.Value.ShowWaitAsync();
                isLoading = true;
                // Captured once here, before topics are built, because AddEssentialTopic reads
                // them; later reloads from OnPersonChanged reuse these values.
                hasNoEmail = contactDetails.Value.HasNoEmail;
                hasNoAddress = contactDetails.Value.HasNoAddress;
                await LoadLoggedInPersonAsync();
                await ReloadAsync();
                isLoading = false;
            }
            finally
            {
                await dialogService.Value.DismissWaitAsync();
                // Runs after the wait dialog is gone, and also after a failed load.
                await CheckEssentialTopicsAsync();
            }
        }

        /// <summary>
        /// Reload runs on the thread pool and is not awaited by the messenger.
        /// </summary>
        private void OnPersonChanged(object sender, PersonChangedMessage message)
        {
            System.Threading.Tasks.Task.Run(ReloadAsync);
        }

        /// <summary>
        /// While a submission runs, a reload would reset the switches to stored values that the
        /// submission is about to change, so it is skipped.
        /// </summary>
        private async System.Threading.Tasks.Task ReloadAsync()
        {
            if (isSubmitting)
            {
                return;
            }

            await LoadTopicsAsync();
        }

        /// <summary>
        /// Snapshots are built off the main thread and compared with the live collections through
        /// SequenceEqual, which uses the items' default equality. Only lists that differ are
        /// cleared and refilled.
        /// </summary>
        private async System.Threading.Tasks.Task LoadTopicsAsync()
        {
            var essentialSnapshot = new List<EssentialContactPreference>();
            var marketingSnapshot = new List<MarketingPreference>();
            var otherSnapshot = new List<OtherTopicsPreference>();
            var shouldApply = true;

            try
            {
                await loadLock.WaitAsync();

                // The cache service is given FetchTopicMetadataAsync as the delegate for fetching
                // topic metadata under this key.
                System.Collections.Generic.IList<TopicGroup> topicGroups =
                    await cacheService.Value.GetAsync<System.Collections.Generic.IList<TopicGroup>>(
                        ResourceStrings.GetString(10199), FetchTopicMetadataAsync);

                // With no metadata nothing is applied and the current lists stay; finally still
                // runs and releases the lock.
                if (topicGroups == null || !topicGroups.Any())
                {
                    shouldApply = false;
                    return;
                }

                // Each code is matched first against marketing topics, then essential information,
                // then service settings, and the first match wins. Example: if TopicId 12 is in
                // both the marketing and essential lists, code "12" becomes only a marketing
                // topic. Codes matching nothing are dropped.
                foreach (TopicGroup topicGroup in topicGroups)
                {
                    foreach (string code in topicGroup.Codes)
                    {
                        CommunicationPreference preference =
                            contactDetails.Value.MarketingTopics?.FirstOrDefault(d =>
                                d.TopicId.ToString() == code);
                        if (preference != null)
                        {
                            AddMarketingTopic(topicGroup, code, preference, marketingSnapshot);
                            continue;
                        }

                        preference =
                            contactDetails.Value.EssentialInformation?.FirstOrDefault(d =>
                                d.TopicId.ToString() == code);
                        if (preference != null)
                        {
                            AddEssentialTopic(topicGroup, code, preference, essentialSnapshot);
                            continue;
                        }

                        ServiceSetting setting =
                            contactDetails.Value.ServiceCommunications?.ServiceSettings
                                ?.FirstOrDefault(d => d.SettingType == code);
                        if (setting != null)
                        {
                            AddOtherTopic(topicGroup, setting, otherSnapshot);
                        }
                    }
                }
            }
            finally
            {
                if (shouldApply)
                {
                    // Computed before dispatching, against the collections as they are at this
                    // moment.
                    bool marketingChanged = !marketingSnapshot.SequenceEqual(MarketingTopics);
                    bool essentialChanged = !essentialSnapshot.SequenceEqual(EssentialTopics);
                    bool otherChanged = !otherSnapshot.SequenceEqual(OtherTopics);

                    await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        if (essentialChanged)
                        {
                            EssentialTopics.Clear();
                            foreach (var d in essentialSnapshot)
                            {
                                EssentialTopics.Add(d);
                            }
                        }

                        // Clear raises Reset and each Add raises Add on MarketingTopics, so
                        // OnMarketingTopicsCollectionChanged recomputes the master switch each
                        // time and ends with the result for the final list.
                        if (marketingChanged)
                        {
                            MarketingTopics.Clear();
                            foreach (var d in marketingSnapshot)
                            {
                                MarketingTopics.Add(d);
                            }
                        }

                        // Returning here ends only this main-thread delegate, after the essential
                        // and marketing lists are done.
                        if (!otherChanged)
                        {
                            return;
                        }

                        OtherTopics.Clear();
                        foreach (var d in otherSnapshot)
                        {
                            OtherTopics.Add(d);
                        }
                    });
                }

                // Released on every path, including the early return for missing metadata.
                loadLock.Release();
            }
        }

        /// <summary>
        /// The group name is used as the title, falling back to the preference's topic name when it
        /// is null; the switch starts at the stored OptIn.
        /// </summary>
        private void AddMarketingTopic(
            TopicGroup topicGroup, string code, CommunicationPreference preference,
            System.Collections.Generic.IList<MarketingPreference> topics)
        {
            var target = topics;
            target.Add(
                    new MarketingPreference
                    {
                        Id = code, Title = topicGroup.Name ?? preference.TopicName,
                        Description = topicGroup.Description,
                        IsSubscribed = preference.OptIn
                    });
        }

        /// <summary>
        /// Contact types the member cannot use are passed as disabled values. Example: hasNoAddress
        /// true and hasNoEmail false gives only Postal; both true gives Postal and Email.
        /// </summary>
        private void AddEssentialTopic(
            TopicGroup topicGroup, string code, CommunicationPreference preference,
            System.Collections.Generic.IList<EssentialContactPreference> topics)
        {
            var disabledValues =
                new System.Collections.Generic.List<CommPrefContactType?>();
            if (hasNoAddress)
            {
                disabledValues.Add(CommPrefContactType.Postal);
            }

            if (hasNoEmail)
            {
                disabledValues.Add(CommPrefContactType.Email);
            }

            EssentialContactPreference essentialTopic =
                new EssentialContactPreference(
                        contactDetails,
                        dialogService,
                        analyticsTracker,
                        navigationService,
                        mainThreadDispatcher)
                    {
                        Id = code, Title = topicGroup.Name ?? preference.TopicName,
                        Description = topicGroup.Description,
                        DisabledValues = disabledValues.ToArray()
                    }
                    ;
            // When the stored preference has no contact type, no initial value is set here.
            if (preference.ContactPreference != null)
            {
                essentialTopic.SetInitialValue(preference.ContactPreference);
            }

            topics.Add(essentialTopic);
        }

        /// <summary>
        /// The setting type becomes the topic Id, which the later Id checks against other topics
        /// compare with.
        /// </summary>
        private void AddOtherTopic(
            TopicGroup topicGroup, ServiceSetting setting,
            System.Collections.Generic.ICollection<OtherTopicsPreference> topics)
        {
            var otherTopic =
                new OtherTopicsPreference(
                        contactDetails, dialogService, analyticsTracker, mainThreadDispatcher)
                    {
                        Id = setting.SettingType,
                        Title = topicGroup.Name ?? setting.SettingName,
                        Description = topicGroup.Description
                    };
            otherTopic.SetInitialValue(setting.OptIn);
            topics.Add(otherTopic);
        }

        /// <summary>
        /// With no membership nothing changes. Otherwise Members is replaced by the logged-in
        /// person alone, who is also selected.
        /// </summary>
        private async System.Threading.Tasks.Task LoadLoggedInPersonAsync()
        {
            Membership2 membership = membershipService.Value.Membership;
            if (membership == null)
            {
                return;
            }

            // The source is completed inside the main-thread action, so awaiting it ensures the
            // action has run before this method returns.
            System.Threading.Tasks.TaskCompletionSource<bool> completion =
                new System.Threading.Tasks.TaskCompletionSource<bool>();
            PersonDetails person = membership.LoggedInPerson.ToPersonDetails();
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                Members.Clear();
                Members.Add(person);
                SelectedPerson = person;
                ShowAuthorityMessage =
                    contactDetails.Value.ShowAuthorityMessage;
                completion.SetResult(true);
            });

            await completion.Task;
        }

        /// <summary>
        /// Each assignment reaches OnMarketingTopicPropertyChanged through the collection's item
        /// event.
        /// </summary>
        private void SetAllMarketingSubscriptions(bool isSubscribed)
        {
            foreach (var d in MarketingTopics)
            {
                d.IsSubscribed = isSubscribed;
            }
        }

        /// <summary>
        /// Any property change is logged outside loading, but only the subscription property
        /// updates the master switch, re-arms the timer and may switch on the linked other topic.
        /// </summary>
        private void OnMarketingTopicPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is MarketingPreference marketingTopic))
            {
                return;
            }

            if (!isLoading)
            {
                LogTopicEvent(marketingTopic.Title, marketingTopic.IsSubscribed);
            }

            if (e.PropertyName == ResourceStrings.GetString(9261))
            {
                // Short-circuits when this topic is off. Example: with three topics, turning the
                // last one on gives true; turning any one off gives false without scanning.
                bool allSubscribed = marketingTopic.IsSubscribed
                                     && MarketingTopics.All(m => m.IsSubscribed);

                // Written through the field, not the setter, because the setter would push the
                // value back to every topic; unticking one of three topics would then untick the
                // other two.
                SetProperty(ref isSubscribedToAllMarketingTopics, allSubscribed, ResourceStrings.GetString(9344));

                submitTimer.Change(
                    SubmitDelay,
                    System.Threading.Timeout.InfiniteTimeSpan);

                // May set an other topic's Value, which can raise OnOtherTopicPropertyChanged.
                EnableOtherMarketingTopic();
            }
        }

        private void OnMarketingTopicsCollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Move is not handled, so reordering leaves the master switch as it is.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // This updates the field through SetProperty rather than the property setter,
                    // so the topics keep their own values. An empty list gives true, because All
                    // is true for an empty sequence.
                    SetProperty(ref isSubscribedToAllMarketingTopics,
                        MarketingTopics.All(d => d.IsSubscribed), ResourceStrings.GetString(7026));
                    break;
            }
        }

        /// <summary>
        /// The chosen topic is handed to the destination page as its navigation parameter.
        /// </summary>
        private void GoToEssentialTopic(EssentialContactPreference essentialTopic)
        {
            navigationService.Value.NavigateTo(ResourceStrings.GetString(9393), essentialTopic);
        }

        /// <summary>
        /// Disabled other topics do not navigate.
        /// </summary>
        private void GoToOtherTopic(OtherTopicsPreference otherTopic)
        {
            if (!otherTopic.IsEnabled)
            {
                return;
            }

            navigationService.Value.NavigateTo(ResourceStrings.GetString(9426), otherTopic);
        }

        /// <summary>
        /// The confirmation, the API call and the analytics event run independently; none waits for
        /// or depends on the API result.
        /// </summary>
        private void OptOutOfClaims()
        {
            mainThreadDispatcher.Value.BeginInvokeOnMainThread(ShowOptOutConfirmation);
            System.Threading.Tasks.Task.Run(OptOutOfClaimsDataAsync);
            analyticsTracker.Value.LogEvent(AnalyticsEvents.OptOutOfClaimsData);
        }

        /// <summary>
        /// When the master switch changes, each topic change also logs its own event, so one flip
        /// logs one event per changed topic plus this one.
        /// </summary>
        private void LogAllMarketingTopicsEvent(bool isSubscribed)
        {
            analyticsTracker.Value.LogEvent(
                isSubscribed
                    ? AnalyticsEvents.MarketingOptIn
                    : AnalyticsEvents.MarketingOptOut,
                new List<KeyValuePair<string, string>>
                {
                    new(AnalyticsEvents.TopicParameter, AnalyticsEvents.AllTopicsValue)
                });
        }

        private void LogTopicEvent(string title, bool isSubscribed)
        {
            string formattedTitle = PhoneFormatter.Format(title);
            analyticsTracker.Value.LogEvent(
                isSubscribed
                    ? AnalyticsEvents.MarketingOptIn
                    : AnalyticsEvents.MarketingOptOut,
                new List<KeyValuePair<string, string>>
                {
                    new(AnalyticsEvents.TopicParameter, formattedTitle)
                });
        }

        /// <summary>
        /// Runs on a timer thread; the submission is started on the thread pool and not awaited.
        /// </summary>
        private void OnSubmitTimerElapsed(object state)
        {
            System.Threading.Tasks.Task.Run(SubmitPendingChangesAsync);
        }

        /// <summary>
        /// If a submission is already running, the timer is re-armed for another half second so
        /// newer changes are sent afterwards.
        /// </summary>
        private async System.Threading.Tasks.Task SubmitPendingChangesAsync()
        {
            if (isSubmitting)
            {
                submitTimer.Change(SubmitDelay, System.Threading.Timeout.InfiniteTimeSpan);
                return;
            }

            isSubmitting = true;
            try
            {
                var succeeded = true;
                // The lock is held through the API call and any error dialog; the reload below
                // runs after it is released.
                using (await submitLock.LockAsync())
                {
                    var preferences = new CommunicationPreferences
                    {
                        MarketingTopics = new List<CommunicationPreference>()
                    };

                    // Only differences are sent. Example: stored topic 12 opted in and 15 opted
                    // out, switches both on, so only topic 15 is sent, with OptIn true.
                    foreach (MarketingPreference marketingTopic in MarketingTopics)
                    {
                        CommunicationPreference current =
                            contactDetails.Value.MarketingTopics.FirstOrDefault(d =>
                                d.TopicId.ToString() == marketingTopic.Id);
                        if (current == null || current.OptIn != marketingTopic.IsSubscribed)
                        {
                            // Ids come from codes that matched a TopicId's string form, so they
                            // parse back to that number; the contact type is always Email.
                            preferences.MarketingTopics.Add(
                                new CommunicationPreference
                                {
                                    TopicId = int.Parse(marketingTopic.Id),
                                    OptIn = marketingTopic.IsSubscribed,
                                    ContactPreference = CommPrefContactType.Email
                                });
                        }
                    }

                    // With nothing to send, the method returns and finally clears isSubmitting.
                    if (!preferences.MarketingTopics.Any())
                    {
                        return;
                    }

                    try
                    {
                        try
                        {
                            await contactDetails.Value.SubmitCommsPrefAsync(preferences);
                        }
                        catch (ApiException)
                        {
                            succeeded = false;
                        }
                    }
                    finally
                    {
                        if (!succeeded)
                        {
                            await ((IDialogService)dialogService.Value).ShowMessage(
                                AppResources.ConnectionErrorDescription,
                                AppResources.ConnectionErrorTitle,
                                AppResources.OkButton,
                                (Action)null);
                        }
                    }
                }

                if (succeeded)
                {
                    return;
                }

                // After a failure the lists are reloaded from stored preferences so the switches
                // show what the server holds. LoadTopicsAsync is called directly because
                // isSubmitting is still true at this point.
                await LoadTopicsAsync();
                // Stops any debounce re-armed during the failed attempt, so the reloaded values
                // are not submitted again.
                submitTimer.Change(System.Threading.Timeout.InfiniteTimeSpan,
                    System.Threading.Timeout.InfiniteTimeSpan);
            }
            finally
            {
                // Reset on every path, including the early returns, so later reloads and
                // submissions are not blocked.
                isSubmitting = false;
            }
        }

        /// <summary>
        /// Shows the load error when any essential topic has no value, for example one whose stored
        /// contact type was null; an empty list shows nothing.
        /// </summary>
        private async System.Threading.Tasks.Task CheckEssentialTopicsAsync()
        {
            if (EssentialTopics?.Any(d => !d.Value.HasValue) ?? false)
            {
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(ShowLoadErrorAsync);
            }
        }

        /// <summary>
        /// Does nothing unless at least one marketing topic is subscribed; otherwise the other
        /// topic with the matching Id is switched on.
        /// </summary>
        private void EnableOtherMarketingTopic()
        {
            if (!MarketingTopics.Any(m => m.IsSubscribed))
            {
                return;
            }

            var otherTopic =
                OtherTopics.FirstOrDefault(d =>
                    d.Id == ResourceStrings.GetString(9830));
            if (otherTopic != null)
            {
                otherTopic.Value = true;
            }
        }

        /// <summary>
        /// Acts only for one other topic. Switched off, it unsubscribes every marketing topic;
        /// switched on while none is subscribed, it subscribes them all; switched on with some
        /// subscribed, it leaves them. Example: off with marketing switches on and off sets both
        /// off.
        /// </summary>
        private void OnOtherTopicPropertyChanged(object sender,
            CollectionItemChangedEventArgs e)
        {
            if (!(sender is OtherTopicsPreference otherTopic) ||
                otherTopic.Id != ResourceStrings.GetString(9495))
            {
                return;
            }

            if (!otherTopic.Value)
            {
                SetAllMarketingSubscriptions(false);
                return;
            }

            if (MarketingTopics.Any(m => m.IsSubscribed))
            {
                return;
            }

            SetAllMarketingSubscriptions(true);
        }

        private void GoToUpdateContacts()
        {
            navigationService.Value.NavigateTo(ResourceStrings.GetString(9537));
        }

        /// <summary>
        /// An empty result is turned into null, so LoadTopicsAsync treats empty and missing
        /// metadata alike.
        /// </summary>
        private async System.Threading.Tasks.Task<System.Collections.Generic.IList<TopicGroup>>
            FetchTopicMetadataAsync()
        {
            var metadata = await systemApi.Value.GetCommsPrefMetadataAsync(System.Threading.CancellationToken.None);

            return metadata == null || !metadata.Any()
                ? null
                : metadata;
        }

        /// <summary>
        /// Called through the main-thread dispatcher, because both values are bound to the view.
        /// </summary>
        private void ClearMembers()
        {
            Members.Clear();
            SelectedPerson = null;
        }

        /// <summary>
        /// Started through BeginInvokeOnMainThread, so OptOutOfClaims does not wait for the dialog.
        /// </summary>
        private async void ShowOptOutConfirmation()
        {
            await ((IDialogService)dialogService.Value).ShowMessage(
                AppResources.OptOutAlertConfirmationMessage,
                AppResources.CommPrefOptOutSwitchLabel);
        }

        /// <summary>
        /// A missing membership or person Id is sent as 0. An ApiException is logged and not shown,
        /// since the confirmation was already displayed.
        /// </summary>
        private async System.Threading.Tasks.Task OptOutOfClaimsDataAsync()
        {
            try
            {
                await membershipApi.Value.OptOutOfUsingClaimsDataAsync(
                    membershipService.Value.MembershipId ?? 0,
                    membershipService.Value.Membership.LoggedInPersonId ?? 0,
                    System.Threading.CancellationToken.None);
            }
            catch (Refit.ApiException exception)
            {
                await loggingService.Value.LogHandledExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Returns the dialog task itself so InvokeOnMainThreadAsync can await it.
        /// </summary>
        private System.Threading.Tasks.Task ShowLoadErrorAsync()
        {
            return ((IDialogService)dialogService.Value).ShowMessage(AppResources.CommsErrorMessage,
                AppResources.CommsErrorTitle);
        }
    }
}
