using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using WeakEvent;

namespace App.Claims
{
    /// <summary>
    /// Home Screen view model.
    /// </summary>
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        /// <summary>
        /// The main channel name.
        /// </summary>
        public const string MainChannel = "main";

        private const string digitalCardChannel = "digital-card";

        private const string paymentsChannel = "payments";

        private const string sprinklrChannel = "sprinklr";
        /// <summary>
        /// These static TimeSpan fields are declared without initialisers, so unless set elsewhere
        /// they hold TimeSpan.Zero.
        /// </summary>
        private static readonly TimeSpan cacheDuration;

        private static readonly TimeSpan retryInterval;

        /// <summary>
        /// defaultCoverDefaults is static, so it is shared by every HomeCoverViewModel instance
        /// instead of one per view model.
        /// </summary>
        private static readonly AsyncLockProvider defaultCoverDefaults;
        private static readonly TimeSpan pollInterval;

        /// <summary>
        /// Every dependency is wrapped in Lazy, so the underlying service is only created when
        /// .Value is first read. Just holding this view model does not create any of them.
        /// </summary>
        private readonly Lazy<IRemoteConfiguration> coverDataSource;
        private readonly Lazy<IDeviceCapabilities> policyDataSource;
        private readonly Lazy<MembershipService> coverTiming;
        private readonly Lazy<IAnalyticsTracker> coverStateSource;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<INavigationService> lazyNavigator;
        private readonly Lazy<ILocationService2> memberProfile;
        private readonly Lazy<CoverDetailsService> coverDetails;
        private readonly Lazy<DigitalCardService2> benefitsSource;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IAppLifetimeSharedKeystore> appLifetimeKeystore;
        private readonly Lazy<INotificationService2> premiumSource;
        private readonly Lazy<IExtendedDialogService> rebateSource;
        private readonly Lazy<IAppLockService> coverStatusSource;
        private readonly Lazy<IDateFormatter> paymentHistorySource;
        private readonly Lazy<CoverMembershipService> membershipSource;
        private readonly Lazy<IPaymentApi> paymentApi;
        private readonly Lazy<IEnumerable<AlertingItem>> coveredMembers;
        private readonly Lazy<IMainThreadDispatcher> coverSettings;
        /// <summary>
        /// initLock is held from construction until activation lets it go. The count of 1 lets only
        /// one holder in at a time.
        /// </summary>
        private readonly SemaphoreSlim initLock = new SemaphoreSlim(1);
        private readonly Lazy<ISharedMessenger> messenger;
        /// <summary>
        /// loadLock is a single-entry gate with a count of 1, separate from initLock, so waiting on
        /// one does not block the other.
        /// </summary>
        private readonly SemaphoreSlim loadLock = new SemaphoreSlim(1);
        private readonly Lazy<ExtrasCatalogService> extrasCatalog;
        private readonly Lazy<PolicyService> hospitalCatalog;
        private readonly Lazy<IUploadQueue> productSheetSource;
        private readonly Lazy<ILogoutService> urlRouter;
        private readonly Lazy<IChatService> digitalCardService;

        private int urgentItemCount;
        private int otherItemCount;
        /// <summary>
        /// countChangedSource backs the CountChanged event. It publishes an int count, which is the
        /// same type as urgentItemCount and otherItemCount.
        /// </summary>
        private readonly WeakEventSource<int> countChangedSource = new WeakEventSource<int>();
        /// <summary>
        /// saveLock and refreshLock are also single-entry gates, each independent of the other
        /// locks.
        /// </summary>
        private readonly SemaphoreSlim saveLock = new SemaphoreSlim(1);
        private readonly SemaphoreSlim refreshLock = new SemaphoreSlim(1);

        // Bindables
        private bool isHospitalOnlyCover;

        private bool isHospitalOnlyOverseasCover;

        private bool isMessagingToggledOn;

        private bool isOshcUser;

        private bool isOvcUser;

        private bool isPackagedProduct;

        private bool isPayByPayrollDeduction;

        private bool isPassAdded;

        private bool showAgeBasedDiscount;

        private bool showCoverUntil;

        private bool showFamilyType;

        private bool showGovernmentRebate;

        private bool showLastPaymentReceived;

        private bool showLifetimeHealthCover;

        private bool showMemberSince;

        private bool showPremium;

        private long? membershipNumber;

        private decimal? premium;

        private double? ageBasedDiscount;

        private double? governmentRebate;

        private double? lifetimeHealthCover;

        private string ancillaryCoverDescription;

        private string coverPackage;

        private string digitalCardNumber;

        private string greetingName;

        private string greetingMessage;

        private string hospitalCoverDescription;

        private string membershipType;

        private string premiumFrequencyText;

        private CoverType coverTypeValue;

        private DateTime? memberSince;

        private DateTime? coverExpires;

        private DateTime? lastPayment;

        private List<NameWithSuffix> digitalCardMembersCovered;

        private MembershipDetails hospitalCover;

        private ExtraPaidBackRecord extrasCover;

        private DigitalCard3 digitalMembershipCard;

        /// <summary>
        /// HomeScreenItems is an ObservableCollection, so views see item changes within it.
        /// Swapping in a whole new collection is announced through the property setter instead.
        /// </summary>
        private ObservableCollection<HomeScreenItemBase> homeScreenItems;

        private RelayCommand feedbackCommand;

        private RelayCommand viewPoliciesCommand;

        private RelayCommand coverInformationCommand;

        private RelayCommand settingsCommand;

        private RelayCommand messagingCommand;

        private RelayCommand signOutCommand;

        private RelayCommand showAncillaryProductSheetCommand;

        private RelayCommand showHospitalProductSheetCommand;

        private RelayCommand viewCoverCardInfoButtonTappedCommand;

        private RelayCommand<bool> digitalCardTapCommand;

        private RelayCommand showDigitalCardPromoCommand;

        private RelayCommand viewCoverMembershipIdButtonTappedCommand;

        /// <summary>
        /// activationCancellation may be null; IsPassAdded only cancels it through a
        /// null-conditional call. Cancelling does not replace the source, so the same source stays
        /// cancelled until a new one is assigned.
        /// </summary>
        private CancellationTokenSource activationCancellation;

        /// <summary>
        /// Gets a value indicating whether [cover commenced].
        /// </summary>
        public bool IsCoverCommenced => !coverTiming.Value.IsPreStart;
        /// <summary>
        /// coverCancellation, loadCancellation and refreshCancellation are separate sources, so
        /// cancelling one leaves work tied to the others running.
        /// </summary>
        private CancellationTokenSource coverCancellation;
        private CancellationTokenSource loadCancellation;

        private CancellationTokenSource refreshCancellation;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeCoverViewModel"/> class.
        /// </summary>
        public HomeCoverViewModel(
            Lazy<IRemoteConfiguration> coverDataSource,
            Lazy<IDeviceCapabilities> policyDataSource,
            Lazy<MembershipService> coverTiming,
            Lazy<IAnalyticsTracker> coverStateSource,
            Lazy<ILoggingService> loggingService,
            Lazy<INavigationService> lazyNavigator,
            Lazy<ILocationService2> memberProfile,
            Lazy<CoverDetailsService> coverDetails,
            Lazy<DigitalCardService2> benefitsSource,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IAppLifetimeSharedKeystore> appLifetimeKeystore,
            Lazy<INotificationService2> premiumSource,
            Lazy<IExtendedDialogService> rebateSource,
            Lazy<IAppLockService> coverStatusSource,
            Lazy<IDateFormatter> paymentHistorySource,
            Lazy<CoverMembershipService> membershipSource,
            Lazy<PolicyService> hospitalCatalog,
            Lazy<IMainThreadDispatcher> coverSettings,
            Lazy<ISharedMessenger> messenger,
            Lazy<IEnumerable<AlertingItem>> coveredMembers,
            Lazy<IUploadQueue> productSheetSource,
            Lazy<ILogoutService> urlRouter,
            Lazy<ExtrasCatalogService> extrasCatalog,
            Lazy<IChatService> digitalCardService)
        {
            this.coverDataSource = coverDataSource;

            this.policyDataSource = policyDataSource;

            this.coverTiming = coverTiming;

            this.coverStateSource = coverStateSource;

            this.loggingService = loggingService;

            this.lazyNavigator = lazyNavigator;

            this.memberProfile = memberProfile;

            this.coverDetails = coverDetails;

            this.benefitsSource = benefitsSource;

            this.secureKeyStore = secureKeyStore;

            this.appLifetimeKeystore = appLifetimeKeystore;

            this.premiumSource = premiumSource;

            this.rebateSource = rebateSource;

            this.coverStatusSource = coverStatusSource;

            this.paymentHistorySource = paymentHistorySource;

            this.membershipSource = membershipSource;

            this.hospitalCatalog = hospitalCatalog;

            this.coverSettings = coverSettings;

            this.messenger = messenger;

            this.coveredMembers = coveredMembers;

            this.productSheetSource = productSheetSource;

            this.urlRouter = urlRouter;

            this.extrasCatalog = extrasCatalog;

            this.digitalCardService = digitalCardService;

            // The constructor takes initLock before any caller can reach the view model, so
            // initLock starts held and anything that waits on it blocks until activation releases
            // it. The count is 1, so Wait returns at once here and never blocks the constructing
            // thread.
            initLock.Wait();
            // Activation runs on the thread pool and the returned task is discarded, so the
            // constructor returns before activation finishes and any exception it throws is never
            // observed here. Code that needs activated state has to wait on initLock rather than
            // assume it after construction.
            _ = Task.Run(ActivateAsync);
        }

        /// <summary>
        /// Occurs when the item count changes.
        /// </summary>
        public event EventHandler<int> CountChanged
        {
            // Handlers are held through a WeakEventSource, so a subscriber that is no longer
            // referenced elsewhere can be collected without unsubscribing, and this view model
            // does not keep it alive.
            add => countChangedSource.Subscribe(value);

            // Unsubscribing a handler that was never added is passed straight to the weak event
            // source; nothing here checks for it.
            remove => countChangedSource.Unsubscribe(value);
        }

        /// <summary>
        /// Gets the digital card tap command.
        /// </summary>
        public RelayCommand<bool> DigitalCardTapCommand => digitalCardTapCommand ?? (digitalCardTapCommand = new(SetVisibilityAsync));
        
        /// <summary>
        /// Gets the show digital card promo command.
        /// </summary>
        public RelayCommand ShowDigitalCardPromoCommand => showDigitalCardPromoCommand ?? (showDigitalCardPromoCommand = new(ResetSessionAsync));

        /// <summary>
        /// Gets the feedback command.
        /// </summary>
        public RelayCommand FeedbackCommand => feedbackCommand ?? (feedbackCommand = new RelayCommand(ReloadItems));

        /// <summary>
        /// Gets the view policies command.
        /// </summary>
        public RelayCommand ViewPoliciesCommand => viewPoliciesCommand ?? (viewPoliciesCommand = new RelayCommand(TrackAndNavigate));

        /// <summary>
        /// Gets the cover information command.
        /// </summary>
        public RelayCommand CoverInformationCommand => coverInformationCommand ?? (coverInformationCommand = new RelayCommand(NavigateToStartPage));

        /// <summary>
        /// Gets the messaging command.
        /// </summary>
        public RelayCommand MessagingCommand => messagingCommand ?? (messagingCommand = new RelayCommand(ReloadHomeScreenAsync));
        
        /// <summary>
        /// Gets the settings command.
        /// </summary>
        public RelayCommand SettingsCommand => settingsCommand ?? (settingsCommand = new(NavigateToFallbackPage));

        /// <summary>
        /// Gets the show hospital product sheet command.
        /// </summary>
        public RelayCommand ShowHospitalProductSheetCommand => showHospitalProductSheetCommand ?? (showHospitalProductSheetCommand = new RelayCommand(PublishUpdatesAsync));
        
        /// <summary>
        /// Gets the show ancillary product sheet command.
        /// </summary>
        public RelayCommand ShowAncillaryProductSheetCommand => showAncillaryProductSheetCommand ?? (showAncillaryProductSheetCommand = new RelayCommand(SynchroniseAsync));

        /// <summary>
        /// Gets the sign out command.
        /// </summary>
        public RelayCommand SignOutCommand => signOutCommand ?? (signOutCommand = new RelayCommand(OnSuspended));

        /// <summary>
        /// Gets the view cover information button tap command.
        /// </summary>
        public RelayCommand ViewCoverCardInfoButtonTappedCommand => viewCoverCardInfoButtonTappedCommand ?? (viewCoverCardInfoButtonTappedCommand = new RelayCommand(TrackScreenView));

        /// <summary>
        /// Gets the view cover membership identifier button tapped command.
        /// </summary>
        public RelayCommand ViewCoverMembershipIdButtonTappedCommand => viewCoverMembershipIdButtonTappedCommand ?? (viewCoverMembershipIdButtonTappedCommand = new RelayCommand(ShareMembershipNumber));

        /// <summary>
        /// Gets the home screen items.
        /// </summary>
        /// <value>
        /// The home screen items.
        /// </value>
        public ObservableCollection<HomeScreenItemBase> HomeScreenItems
        {
            get => homeScreenItems;
            // Setters are private and go through SetProperty, which raises a change notification
            // only when the new value differs from the stored one. Outside code can read these
            // values but cannot set them.
            private set => SetProperty(ref homeScreenItems, value);
        }

        /// <summary>
        /// Gets the age based discount value.
        /// </summary>
        /// <value>
        /// The age based discount.
        /// </value>
        public double? AgeBasedDiscount
        {
            get => ageBasedDiscount;
            private set => SetProperty(ref ageBasedDiscount, value);
        }

        /// <summary>
        /// Gets the ancillary cover description.
        /// </summary>
        /// <value>
        /// The ancillary cover description.
        /// </value>
        public string AncillaryCoverDescription
        {
            get => ancillaryCoverDescription;
            private set => SetProperty(ref ancillaryCoverDescription, value);
        }

        /// <summary>
        /// Gets the end of cover.
        /// </summary>
        /// <value>
        /// The cover expires.
        /// </value>
        public DateTime? CoverExpires
        {
            get => coverExpires;
            private set => SetProperty(ref coverExpires, value);
        }

        /// <summary>
        /// Gets the name of the cover.
        /// </summary>
        /// <value>
        /// The name of the cover.
        /// </value>
        public string CoverPackage
        {
            get => coverPackage;
            private set => SetProperty(ref coverPackage, value);
        }

        /// <summary>
        /// Gets the type of the cover.
        /// </summary>
        /// <value>
        /// The type of the cover.
        /// </value>
        public CoverType CoverType
        {
            get => coverTypeValue;
            private set => SetProperty(ref coverTypeValue, value);
        }

        /// <summary>
        /// Get Digital card info messages.
        /// </summary>
        public string DigitalCardInfoText => AppResources.DigitalCardInfoMessage;

        /// <summary>
        /// Gets the digital membership card.
        /// </summary>
        /// <value>
        /// The digital membership card.
        /// </value>
        public DigitalCard3 DigitalMembershipCard
        {
            get => digitalMembershipCard;
            private set => SetProperty(ref digitalMembershipCard, value);
        }

        /// <summary>
        /// Gets the digital card members covered.
        /// </summary>
        /// <value>
        /// The digital card members covered.
        /// </value>
        public List<NameWithSuffix> DigitalCardMembersCovered
        {
            get => digitalCardMembersCovered;
            // Assigning a new list raises a notification, but adding or removing items in the
            // existing list does not.
            private set => SetProperty(ref digitalCardMembersCovered, value);
        }

        /// <summary>
        /// Gets the digital card number.
        /// </summary>
        /// <value>
        /// The digital card number.
        /// </value>
        public string DigitalCardNumber
        {
            get => digitalCardNumber;
            private set => SetProperty(ref digitalCardNumber, value);
        }

        /// <summary>
        /// Gets the extras cover.
        /// </summary>
        /// <value>
        /// The extras cover.
        /// </value>
        public ExtraPaidBackRecord ExtrasCover
        {
            get => extrasCover;
            private set => SetProperty(ref extrasCover, value);
        }

        /// <summary>
        /// Gets the government rebate.
        /// </summary>
        /// <value>
        /// The government rebate.
        /// </value>
        public double? GovernmentRebate
        {
            get => governmentRebate;
            private set => SetProperty(ref governmentRebate, value);
        }

        /// <summary>
        /// Gets the name of the greeting.
        /// </summary>
        /// <value>
        /// The name of the greeting.
        /// </value>
        public string GreetingName
        {
            get => greetingName;
            private set => SetProperty(ref greetingName, value);
        }

        /// <summary>
        /// Gets the greeting message.
        /// </summary>
        /// <value>
        /// The greeting message.
        /// </value>
        public string GreetingMessage
        {
            get => greetingMessage;
            private set => SetProperty(ref greetingMessage, value);
        }

        /// <summary>
        /// Gets the hospital cover.
        /// </summary>
        /// <value>
        /// The hospital cover.
        /// </value>
        public MembershipDetails HospitalCover
        {
            get => hospitalCover;
            private set => SetProperty(ref hospitalCover, value);
        }

        /// <summary>
        /// Gets the hospital cover description.
        /// </summary>
        /// <value>
        /// The hospital cover description.
        /// </value>
        public string HospitalCoverDescription
        {
            get => hospitalCoverDescription;
            private set => SetProperty(ref hospitalCoverDescription, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is hospital only cover.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is hospital only cover; otherwise, <c>false</c>.
        /// </value>
        public bool IsHospitalOnlyCover
        {
            get => isHospitalOnlyCover;
            private set => SetProperty(ref isHospitalOnlyCover, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is hospital only overseas cover.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is hospital only overseas cover; otherwise, <c>false</c>.
        /// </value>
        public bool IsHospitalOnlyOverseasCover
        {
            get => isHospitalOnlyOverseasCover;
            private set => SetProperty(ref isHospitalOnlyOverseasCover, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is messaging toggled on.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is messaging toggled on; otherwise, <c>false</c>.
        /// </value>
        public bool IsMessagingToggledOn
        {
            get => isMessagingToggledOn;
            private set => SetProperty(ref isMessagingToggledOn, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is pass added.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is pass added; otherwise, <c>false</c>.
        /// </value>
        public bool IsPassAdded
        {
            get => isPassAdded;
            private set
            {
                // SetProperty returns true only when the stored value actually changes, so
                // assigning the same value twice cancels nothing. Any real change, true to false
                // as well as false to true, cancels the current activationCancellation source if
                // one exists.
                if (SetProperty(ref isPassAdded, value)) 
                    activationCancellation?.Cancel();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is OSHC user.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is OSHC user; otherwise, <c>false</c>.
        /// </value>
        public bool IsOshcUser
        {
            get => isOshcUser;
            private set => SetProperty(ref isOshcUser, value);
        }
                        
        /// <summary>
        /// Gets a value indicating whether this instance is OVC user.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is OVC user; otherwise, <c>false</c>.
        /// </value>
        public bool IsOvcUser
        {
            get => isOvcUser;
            private set => SetProperty(ref isOvcUser, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is packaged product.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is packaged product; otherwise, <c>false</c>.
        /// </value>
        public bool IsPackagedProduct
        {
            get => isPackagedProduct;
            private set => SetProperty(ref isPackagedProduct, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is pay by payroll deduction.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is pay by payroll deduction; otherwise, <c>false</c>.
        /// </value>
        public bool IsPayByPayrollDeduction
        {
            get => isPayByPayrollDeduction;
            private set => SetProperty(ref isPayByPayrollDeduction, value);
        }

        /// <summary>
        /// Gets the last payment.
        /// </summary>
        /// <value>
        /// The last payment.
        /// </value>
        public DateTime? LastPayment
        {
            get => lastPayment;
            private set => SetProperty(ref lastPayment, value);
        }

        /// <summary>
        /// Gets the lifetime health cover.
        /// </summary>
        /// <value>
        /// The lifetime health cover.
        /// </value>
        public double? LifetimeHealthCover
        {
            get => lifetimeHealthCover;
            private set => SetProperty(ref lifetimeHealthCover, value);
        }

        /// <summary>
        /// Gets the membership number.
        /// </summary>
        /// <value>
        /// The membership number.
        /// </value>
        public long? MembershipNumber
        {
            get => membershipNumber;
            private set => SetProperty(ref membershipNumber, value);
        }

        /// <summary>
        /// Gets the type of the membership.
        /// </summary>
        /// <value>
        /// The type of the membership.
        /// </value>
        public string MembershipType
        {
            get => membershipType;
            private set => SetProperty(ref membershipType, value);
        }

        /// <summary>
        /// Gets the member since.
        /// </summary>
        /// <value>
        /// The member since.
        /// </value>
        public DateTime? MemberSince
        {
            get => memberSince;
            private set => SetProperty(ref memberSince, value);
        }

        /// <summary>
        /// Gets the premium.
        /// </summary>
        /// <value>
        /// The premium.
        /// </value>
        public decimal? Premium
        {
            get => premium;
            private set => SetProperty(ref premium, value);
        }

        /// <summary>
        /// Gets the premium frequency text.
        /// </summary>
        /// <value>
        /// The premium frequency text.
        /// </value>
        public string PremiumFrequencyText
        {
            get => premiumFrequencyText;
            private set => SetProperty(ref premiumFrequencyText, value);
        }

        /// <summary>
        /// Gets a value indicating whether [show age based discount].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show age based discount]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowAgeBasedDiscount
        {
            get => showAgeBasedDiscount;
            private set => SetProperty(ref showAgeBasedDiscount, value);
        }

        /// <summary>
        /// Gets a value indicating whether [show cover until].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show cover until]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowCoverUntil
        {
            get => showCoverUntil;
            private set => SetProperty(ref showCoverUntil, value);
        }

        /// <summary>
        /// Gets a value indicating whether [show family type].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show family type]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowFamilyType
        {
            get => showFamilyType;
            private set => SetProperty(ref showFamilyType, value);
        }

        /// <summary>
        /// Gets a value indicating whether [show government rebate].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show government rebate]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowGovernmentRebate
        {
            get => showGovernmentRebate;
            private set => SetProperty(ref showGovernmentRebate, value);
        }

        /// <summary>
        /// Gets a value indicating whether [show last payment received].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show last payment received]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowLastPaymentReceived
        {
            get => showLastPaymentReceived;
            private set => SetProperty(ref showLastPaymentReceived, value);
        }

        /// <summary>
        /// Gets a value indicating whether [show lifetime health cover].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show lifetime health cover]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowLifetimeHealthCover
        {
            get => showLifetimeHealthCover;
            private set => SetProperty(ref showLifetimeHealthCover, value);
        }

        /// <summary>
        /// Gets a value indicating whether [show member since].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show member since]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowMemberSince
        {
            get => showMemberSince;
            private set => SetProperty(ref showMemberSince, value);
        }

        /// <summary>
        /// Gets a value indicating whether [show premium].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show premium]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowPremium
        {
            get => showPremium;
            private set => SetProperty(ref showPremium, value);
        }

        /// <summary>
        /// Method for register the messages with Shared messenger.
        /// </summary>
        public void RegisterMessages()
        {
            // Registration uses this instance as the recipient, so each message type is bound to
            // one handler per view model. Calling RegisterMessages again without
            // UnregisterMessages in between is handed to the messenger as a duplicate
            // registration.
            messenger.Value.Register<UnreadMessagesSummary>(this, OnUnreadMessageCountChanged);
            // OpenConversationsSummary messages are routed to OnMembershipChanged, not to a
            // conversation-named handler, so changes to that handler affect open-conversation
            // updates.
            messenger.Value.Register<OpenConversationsSummary>(this, OnMembershipChanged);
        }

        /// <summary>
        /// Method for unregister the messages with shared messenger.
        /// </summary>
        public void UnregisterMessages()
        {
            // Unregistering by message type and recipient removes this instance's handler for that
            // type only, leaving other recipients registered.
            messenger.Value.Unregister<UnreadMessagesSummary>(this);
            // Both message types must be unregistered in the same pairing as RegisterMessages, or
            // the messenger can keep calling into this view model after the screen is gone.
            messenger.Value.Unregister<OpenConversationsSummary>(this);
        }
    }
}
