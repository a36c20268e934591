/*
 * Holds the state and actions behind a home screen: cover, membership and arrears values exposed
 * as bindable properties, commands the view binds to, and weakly held events for item and setting
 * changes. The constructor only stores its lazily resolved services, takes coverLock, and starts
 * LoadOptionalDataAsync in the background without waiting for it. Most state properties have
 * private setters that go through SetProperty, so the view reads them while only this class writes
 * them. Each command is created on first access and forwards to a handler method of this class,
 * and that handler decides what runs.
 */
namespace App.Claims
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
	using Bravavel.Mobile.MyBravavel.Core.Resources;
	using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
	using CommunityToolkit.Mvvm.Input;
	using CommunityToolkit.Mvvm.Messaging;
	using WeakEvent;

	public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
	{
		/// <summary>
		/// Literal segment strings kept alongside the IUrlHandler implementation. Only MainSegment
		/// is public, so code outside the class can refer to it, while the separator and the other
		/// segments stay private.
		/// </summary>
		public const string MainSegment = "main";
		private const string SeparatorSegment = "-";
		private const string DigitalCardSegment = "digital-card";
		private const string PaymentsSegment = "payments";
		private const string ManageSegment = "manage";
		private const string CreateSegment = "create";
		private const string MessagingSegment = "messaging";
		private static readonly TimeSpan RefreshInterval;
		private static readonly TimeSpan RetryInterval;
		private static readonly AsyncLock CoverFilter;
		private static readonly TimeSpan ExpiryWindow;
		/// <summary>
		/// Every dependency is held as a Lazy, so a service is resolved only when its Value is
		/// first read, and building the view model resolves none of them. Go by each field's type
		/// rather than its name: CoverServiceLazy holds IConfigurationService, CoverStartLazy holds
		/// IMembershipSession and ClaimsServiceLazy holds IBackstackNavigationService.
		/// </summary>
		private readonly Lazy<IConfigurationService> CoverServiceLazy;
		private readonly Lazy<IDeviceService> DetailsServiceLazy;
		private readonly Lazy<IMembershipSession> CoverStartLazy;
		private readonly Lazy<IAnalyticsService> analyticsService;
		private readonly Lazy<IExceptionLogger> ExtrasServiceLazy;
		private readonly Lazy<IBackstackNavigationService> ClaimsServiceLazy;
		private readonly Lazy<ILocationService2> HospitalServiceLazy;
		private readonly Lazy<IPdfViewer> ProfileServiceLazy;
		private readonly Lazy<IDigitalCardService> BannerServiceLazy;
		private readonly Lazy<IStatisticsService> CardServiceLazy;
		private readonly Lazy<IStorageService> MembersServiceLazy;
		private readonly Lazy<FallbackStoreFactory> PolicyServiceLazy;
		private readonly Lazy<IRedirectService> ArrearsServiceLazy;
		private readonly Lazy<IMessageRepository> ContactServiceLazy;
		private readonly Lazy<INotificationService> NavigationServiceLazy;
		private readonly Lazy<IUserFeedbackService> SettingsServiceLazy;
		private readonly Lazy<INearestBranchService> ExtrasCoverLazy;
		private readonly Lazy<IAppLockService> CentreServiceLazy;
		private readonly Lazy<IDateFormatter> PromoServiceLazy;
		private readonly Lazy<IPaymentService> OshcServiceLazy;
		private readonly Lazy<IPaymentApi> PaymentApiLazy;
		private readonly Lazy<IEnumerable<IHomeViewModel>> ItemsLazy;
		private readonly Lazy<IMessagingService> ProviderServiceLazy;
		private readonly Lazy<IMainThreadDispatcher> MessageHubLazy;
		/// <summary>
		/// This holds the Lazy wrapper, not the messenger itself, so any send or registration goes
		/// through Messenger.Value and resolves the messenger on first use.
		/// </summary>
		private readonly Lazy<IMessenger> Messenger;
		private readonly Lazy<IObvetraSurvey> ReceiptServiceLazy;
		private readonly Lazy<IInboxClient> SessionLazy;
		private readonly Lazy<IPolicyService> SettingsStoreLazy;
		private readonly Lazy<IUploadQueue> TelemetryLazy;
		private readonly Lazy<ISessionService> AnalyticsLazy;
		private int RetryCount;
		private int LoadCount;
		private List<StepKind> menuItems;
		/// <summary>
		/// This flag backs IsHospitalOnlyCover, not AgeBasedDiscount, which uses ageBasedDiscount.
		/// Assign it through IsHospitalOnlyCover so the change is reported under that property's
		/// name.
		/// </summary>
		private bool ageBasedDiscountFlag;
		private bool isHospitalOnlyOverseasCover;
		private bool isInArrears;
		private bool isBannerVisible;
		private bool isLoadingCover;
		private bool isLoadingDetails;
		private bool isLoadingExtras;
		private bool isLoadingClaims;
		private bool isLoadingProducts;
		private bool isLoadingArrears;
		private bool isLoadingPromo;
		private bool isLoadingMembers;
		private bool isLoadingPolicies;
		private bool isLoadingContacts;
		private bool isLoadingSettings;
		private bool isLoadingNavigation;
		private bool isLoadingMessages;
		private bool isLoadingCentres;
		private bool isLoadingReceipts;
		private bool isLoadingSession;
		private bool isLoadingTelemetry;
		private bool isLoadingAnalytics;
		private bool hasArrearsDetails;
		private bool domesticGpFlag;
		private bool inDomesticGpCohort;
		private int? pendingClaimsCount;
		private long? lastSyncTicks;
		private decimal? lastExtrasClaimValue;
		private decimal? discountAmount;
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
		private string arrearsText;
		private string feedbackText;
		private string bannerText;
		private string paymentCardValueText;
		private string membershipId;
		private string coverStatusText;
		private string contactNumber;
		private BannerMessage2 bannerMessage;
		private BravavelCentre nearestBravavelCentre;
		private CoverType coverType;
		private DateTime? coverStartDate;
		private DateTime? coverExpires;
		private DateTime? lastPayment;
		private List<NameWithSuffix> digitalCardMembersCovered;
		private MembershipDetails hospitalCover;
		private ExtraPaidBackRecord extrasCover;
		private DigitalCard3 ancillaryCover;
		private RelayCommand bannerActionCommand;
		private RelayCommand bannerDismissCommand;
		private RelayCommand claimsCommand;
		private RelayCommand contactBravavelCommand;
		private RelayCommand domesticGpCommand;
		private RelayCommand extrasUsageCommand;
		private RelayCommand feedbackCommand;
		private RelayCommand viewPoliciesCommand;
		private RelayCommand findProviderCommand;
		private RelayCommand inboxCommand;
		private RelayCommand manageCoverCommand;
		private RelayCommand coverInformationCommand;
		private RelayCommand oshcClaimsCommand;
		private RelayCommand oshcFindProviderCommand;
		private RelayCommand settingsCommand;
		private RelayCommand messagingCommand;
		private RelayCommand signOutCommand;
		private RelayCommand showAncillaryProductSheetCommand;
		private RelayCommand showHospitalProductSheetCommand;
		private RelayCommand viewCoverCardInfoButtonTappedCommand;
		private RelayCommand<bool> digitalCardTapCommand;
		private RelayCommand showDigitalCardPromoCommand;
		private RelayCommand<bool> paymentsCommand;
		private RelayCommand viewCoverMembershipIdButtonTappedCommand;
		private CancellationTokenSource loadCancellation;
		private CancellationTokenSource loadCancellation2;
		private CancellationTokenSource paymentCancellation;
		private CancellationTokenSource claimsCancellation;
		/// <summary>
		/// Each semaphore starts with a count of one, so it admits a single holder at a time. A
		/// second Wait or WaitAsync on the same one blocks until Release is called. coverLock is
		/// already taken by the time the constructor returns.
		/// </summary>
		private readonly SemaphoreSlim coverLock = new SemaphoreSlim(1);
		private readonly SemaphoreSlim detailsLock = new SemaphoreSlim(1);
		private readonly SemaphoreSlim productLock = new SemaphoreSlim(1);
		private readonly SemaphoreSlim extrasLock = new SemaphoreSlim(1);
		private readonly SemaphoreSlim claimsLock = new SemaphoreSlim(1);
		private readonly SemaphoreSlim arrearsLock = new SemaphoreSlim(1);
		/// <summary>
		/// Handlers are kept through WeakEventSource, which holds them by weak reference, so a
		/// subscriber such as a page is not kept alive just because it subscribed here.
		/// </summary>
		private readonly WeakEventSource<IEnumerable<StepKind>> itemsChangedSource = new WeakEventSource<IEnumerable<StepKind>>();
		private readonly WeakEventSource<System.ComponentModel.PropertyChangedEventArgs> settingChangedSource = new WeakEventSource<System.ComponentModel.PropertyChangedEventArgs>();
		/// <summary>
		/// The collection starts with a header item and a footer item, so it already holds two
		/// entries when the view model is built, and any code that inserts items finds them
		/// present.
		/// </summary>
		private NotifyingCollection<HomeScreenItemBase> homeScreenItems = new NotifyingCollection<HomeScreenItemBase>()
		{
			new HeaderScreenItem(),
			new FooterScreenItem(),
		};

		/// <summary>
		/// Stores each Lazy dependency and reads no Value here, so every service stays unresolved
		/// until some later code first uses it.
		/// </summary>
		public HomeScreenViewModel(Lazy<IConfigurationService> configurationService, Lazy<IDeviceService> deviceService, Lazy<IMembershipSession> membershipSession, Lazy<IAnalyticsService> analytics, Lazy<IExceptionLogger> exceptionLogger, Lazy<IBackstackNavigationService> backstackNavigationService, Lazy<ILocationService2> locationService, Lazy<IPdfViewer> pdfViewer, Lazy<IDigitalCardService> digitalCardService, Lazy<IStatisticsService> statisticsService, Lazy<IStorageService> storageService, Lazy<FallbackStoreFactory> fallbackStoreFactory, Lazy<IRedirectService> redirectService, Lazy<IMessageRepository> messageRepository, Lazy<INotificationService> notificationService, Lazy<IUserFeedbackService> userFeedbackService, Lazy<INearestBranchService> nearestBranchService, Lazy<IAppLockService> appLockService, Lazy<IDateFormatter> dateFormatter, Lazy<IPaymentService> paymentService, Lazy<IPaymentApi> paymentApi, Lazy<IMessagingService> messagingService, Lazy<IInboxClient> inboxClient, Lazy<IPolicyService> policyService, Lazy<IMainThreadDispatcher> mainThreadDispatcher, Lazy<IMessenger> messenger, Lazy<IEnumerable<IHomeViewModel>> homeViewModels, Lazy<IUploadQueue> uploadQueue, Lazy<ISessionService> sessionService, Lazy<IObvetraSurvey> obvetraSurvey)
		{
			CoverServiceLazy = configurationService;
			DetailsServiceLazy = deviceService;
			CoverStartLazy = membershipSession;
			analyticsService = analytics;
			ExtrasServiceLazy = exceptionLogger;
			ClaimsServiceLazy = backstackNavigationService;
			HospitalServiceLazy = locationService;
			ProfileServiceLazy = pdfViewer;
			BannerServiceLazy = digitalCardService;
			CardServiceLazy = statisticsService;
			MembersServiceLazy = storageService;
			PolicyServiceLazy = fallbackStoreFactory;
			ArrearsServiceLazy = redirectService;
			ContactServiceLazy = messageRepository;
			NavigationServiceLazy = notificationService;
			SettingsServiceLazy = userFeedbackService;
			ExtrasCoverLazy = nearestBranchService;
			CentreServiceLazy = appLockService;
			PromoServiceLazy = dateFormatter;
			OshcServiceLazy = paymentService;
			PaymentApiLazy = paymentApi;
			ProviderServiceLazy = messagingService;
			SessionLazy = inboxClient;
			SettingsStoreLazy = policyService;
			MessageHubLazy = mainThreadDispatcher;
			Messenger = messenger;
			ItemsLazy = homeViewModels;
			TelemetryLazy = uploadQueue;
			AnalyticsLazy = sessionService;
			ReceiptServiceLazy = obvetraSurvey;
			// Wait takes the semaphore's only slot synchronously, before the background load is
			// started. Anything else that waits on coverLock is held back until a Release call
			// frees that slot.
			this.coverLock.Wait();
			// Starts LoadOptionalDataAsync on the thread pool and does not await the returned
			// task, so the constructor returns while that work continues. Bound properties may
			// still hold default values when the view first reads them, and an exception from that
			// task is not observed here.
			Task.Run(this.LoadOptionalDataAsync);
		}

		/// <summary>
		/// The StepKind sequence travels as the event argument. Add and remove only forward the
		/// handler to itemsChangedSource, so subscribers get the weak-reference behaviour described
		/// above.
		/// </summary>
		public event EventHandler<IEnumerable<StepKind>> ItemsUpdated
		{
			add
			{
				this.itemsChangedSource.Subscribe(value);
			}

			remove
			{
				this.itemsChangedSource.Unsubscribe(value);
			}
		}

		/// <summary>
		/// Uses the same weak pattern as ItemsUpdated but carries PropertyChangedEventArgs. It is a
		/// separate event from the notifications raised by SetProperty on this view model's own
		/// properties.
		/// </summary>
		public event EventHandler<System.ComponentModel.PropertyChangedEventArgs> SettingChanged
		{
			add
			{
				this.settingChangedSource.Subscribe(value);
			}

			remove
			{
				this.settingChangedSource.Unsubscribe(value);
			}
		}

		/// <summary>
		/// Each command property builds its RelayCommand on first read and stores it in the backing
		/// field, so later reads return the same instance and bindings keep one command. The
		/// handler passed in is what executes, so this banner action runs OnAppearing.
		/// </summary>
		public RelayCommand BannerActionCommand
		{
			get
			{
				return this.bannerActionCommand ?? (this.bannerActionCommand = new RelayCommand(this.OnAppearing));
			}
		}

		public RelayCommand BannerDismissCommand
		{
			get
			{
				return this.bannerDismissCommand ?? (this.bannerDismissCommand = new RelayCommand(this.OnDisappearing));
			}
		}

		public RelayCommand ClaimsCommand
		{
			get
			{
				return this.claimsCommand ?? (this.claimsCommand = new RelayCommand(this.OpenFourthSection));
			}
		}

		public RelayCommand DomesticGpCommand
		{
			get
			{
				return this.domesticGpCommand ?? (this.domesticGpCommand = new RelayCommand(this.OpenConnectedCare));
			}
		}

		public RelayCommand ContactBravavelCommand
		{
			get
			{
				return this.contactBravavelCommand ?? (this.contactBravavelCommand = new RelayCommand(this.OpenNinthSection));
			}
		}

		public RelayCommand<bool> DigitalCardTapCommand
		{
			get
			{
				// The generic command hands the view's CommandParameter to OnNetworkStatusChanged
				// as a bool, so the binding must supply a value the command accepts as bool.
				return this.digitalCardTapCommand ?? (this.digitalCardTapCommand = new RelayCommand<bool>(this.OnNetworkStatusChanged));
			}
		}

		public RelayCommand ShowDigitalCardPromoCommand
		{
			get
			{
				return this.showDigitalCardPromoCommand ?? (this.showDigitalCardPromoCommand = new RelayCommand(this.OnRefreshRequested));
			}
		}

		public RelayCommand ExtrasUsageCommand
		{
			get
			{
				return this.extrasUsageCommand ?? (this.extrasUsageCommand = new RelayCommand(this.OpenFifthSection));
			}
		}

		public RelayCommand<bool> PaymentsCommand
		{
			get
			{
				// The same bool-parameter rule applies here: the value bound as CommandParameter
				// is passed to ReloadAsync.
				return this.paymentsCommand ?? (this.paymentsCommand = new RelayCommand<bool>(this.ReloadAsync));
			}
		}

		public RelayCommand FeedbackCommand
		{
			get
			{
				return this.feedbackCommand ?? (this.feedbackCommand = new RelayCommand(this.ClearSelectionAsync));
			}
		}

		public RelayCommand ViewPoliciesCommand
		{
			get
			{
				return this.viewPoliciesCommand ?? (this.viewPoliciesCommand = new RelayCommand(this.OpenCardAndLogShare));
			}
		}

		public RelayCommand FindProviderCommand
		{
			get
			{
				return this.findProviderCommand ?? (this.findProviderCommand = new RelayCommand(this.OpenSeventhSection));
			}
		}

		public RelayCommand InboxCommand
		{
			get
			{
				return this.inboxCommand ?? (this.inboxCommand = new RelayCommand(this.OpenSixthSection));
			}
		}

		public RelayCommand ManageCoverCommand
		{
			get
			{
				return this.manageCoverCommand ?? (this.manageCoverCommand = new RelayCommand(this.OpenFirstSection));
			}
		}

		public RelayCommand CoverInformationCommand
		{
			get
			{
				return this.coverInformationCommand ?? (this.coverInformationCommand = new RelayCommand(this.OpenSecondSection));
			}
		}

		public RelayCommand OshcClaimsCommand
		{
			get
			{
				return this.oshcClaimsCommand ?? (this.oshcClaimsCommand = new RelayCommand(this.OpenThirdSection));
			}
		}

		public RelayCommand OshcFindProviderCommand
		{
			get
			{
				return this.oshcFindProviderCommand ?? (this.oshcFindProviderCommand = new RelayCommand(this.OpenEighthSection));
			}
		}

		public RelayCommand MessagingCommand
		{
			get
			{
				// Takes no parameter, and each execution calls OnSessionChanged again. The command
				// is cached like the others, so the instance the view holds is the one created on
				// first read.
				return this.messagingCommand ?? (this.messagingCommand = new RelayCommand(this.OnSessionChanged));
			}
		}

		public RelayCommand SettingsCommand
		{
			get
			{
				return this.settingsCommand ?? (this.settingsCommand = new RelayCommand(this.OpenTenthSection));
			}
		}

		public RelayCommand ShowHospitalProductSheetCommand
		{
			get
			{
				return this.showHospitalProductSheetCommand ?? (this.showHospitalProductSheetCommand = new RelayCommand(this.OnResumed));
			}
		}

		public RelayCommand ShowAncillaryProductSheetCommand
		{
			get
			{
				return this.showAncillaryProductSheetCommand ?? (this.showAncillaryProductSheetCommand = new RelayCommand(this.OnPaused));
			}
		}

		public RelayCommand SignOutCommand
		{
			get
			{
				return this.signOutCommand ?? (this.signOutCommand = new RelayCommand(this.OnPolicyChanged));
			}
		}

		public RelayCommand ViewCoverCardInfoButtonTappedCommand
		{
			get
			{
				return this.viewCoverCardInfoButtonTappedCommand ?? (this.viewCoverCardInfoButtonTappedCommand = new RelayCommand(this.LogCardViewed));
			}
		}

		public RelayCommand ViewCoverMembershipIdButtonTappedCommand
		{
			get
			{
				return this.viewCoverMembershipIdButtonTappedCommand ?? (this.viewCoverMembershipIdButtonTappedCommand = new RelayCommand(this.ShareMembershipNumber));
			}
		}

		/// <summary>
		/// The setter assigns the field directly, without SetProperty, so no property-change
		/// notification is raised for a replaced collection. A view bound to the old instance keeps
		/// showing that one, whereas changing items inside the existing collection goes through
		/// NotifyingCollection.
		/// </summary>
		public NotifyingCollection<HomeScreenItemBase> HomeScreenItems
		{
			get
			{
				return this.homeScreenItems;
			}

			set
			{
				this.homeScreenItems = value;
			}
		}

		/// <summary>
		/// This and the state properties that follow expose private setters that call SetProperty
		/// with their own name. Only this class can change them, and each assignment is reported
		/// under that property's name.
		/// </summary>
		public double? AgeBasedDiscount
		{
			get
			{
				return this.ageBasedDiscount;
			}

			private set
			{
				this.SetProperty(ref this.ageBasedDiscount, value, nameof(this.AgeBasedDiscount));
			}
		}

		public string AncillaryCoverDescription
		{
			get
			{
				return this.ancillaryCoverDescription;
			}

			private set
			{
				this.SetProperty(ref this.ancillaryCoverDescription, value, nameof(this.AncillaryCoverDescription));
			}
		}

		public DateTime? CoverExpires
		{
			get
			{
				return this.coverExpires;
			}

			private set
			{
				this.SetProperty(ref this.coverExpires, value, nameof(this.CoverExpires));
			}
		}

		public string CoverPackage
		{
			get
			{
				return this.coverPackage;
			}

			private set
			{
				this.SetProperty(ref this.coverPackage, value, nameof(this.CoverPackage));
			}
		}

		public CoverType CoverType
		{
			get
			{
				return this.coverType;
			}

			private set
			{
				this.SetProperty(ref this.coverType, value, nameof(this.CoverType));
			}
		}

		/// <summary>
		/// Read-only text that has no backing field and returns AppResources.DigitalCardInfoMessage
		/// on every read, so nothing here ever raises a change for it.
		/// </summary>
		public string DigitalCardInfoText
		{
			get
			{
				return AppResources.DigitalCardInfoMessage;
			}
		}

		/// <summary>
		/// The list is replaced as a whole through SetProperty. Adding or removing entries on the
		/// returned List in place raises no notification, because List has none of its own.
		/// </summary>
		public List<NameWithSuffix> DigitalCardMembersCovered
		{
			get
			{
				return this.digitalCardMembersCovered;
			}

			private set
			{
				this.SetProperty(ref this.digitalCardMembersCovered, value, nameof(this.DigitalCardMembersCovered));
			}
		}

		public string DigitalCardNumber
		{
			get
			{
				return this.digitalCardNumber;
			}

			private set
			{
				this.SetProperty(ref this.digitalCardNumber, value, nameof(this.DigitalCardNumber));
			}
		}

		public ExtraPaidBackRecord ExtrasCover
		{
			get
			{
				return this.extrasCover;
			}

			private set
			{
				this.SetProperty(ref this.extrasCover, value, nameof(this.ExtrasCover));
			}
		}

		public double? GovernmentRebate
		{
			get
			{
				return this.governmentRebate;
			}

			private set
			{
				this.SetProperty(ref this.governmentRebate, value, nameof(this.GovernmentRebate));
			}
		}

		public string GreetingName
		{
			get
			{
				return this.greetingName;
			}

			private set
			{
				this.SetProperty(ref this.greetingName, value, nameof(this.GreetingName));
			}
		}

		public string GreetingMessage
		{
			get
			{
				return this.greetingMessage;
			}

			private set
			{
				this.SetProperty(ref this.greetingMessage, value, nameof(this.GreetingMessage));
			}
		}

		public bool HasArrearsDetails
		{
			get
			{
				return this.hasArrearsDetails;
			}

			private set
			{
				this.SetProperty(ref this.hasArrearsDetails, value, nameof(this.HasArrearsDetails));
			}
		}

		public MembershipDetails HospitalCover
		{
			get
			{
				return this.hospitalCover;
			}

			private set
			{
				this.SetProperty(ref this.hospitalCover, value, nameof(this.HospitalCover));
			}
		}

		public string HospitalCoverDescription
		{
			get
			{
				return this.hospitalCoverDescription;
			}

			private set
			{
				this.SetProperty(ref this.hospitalCoverDescription, value, nameof(this.HospitalCoverDescription));
			}
		}

		/// <summary>
		/// Computed on every read as the negation of IsPreStart from the membership session. The
		/// first read forces that Lazy to resolve, and because the property has no setter, nothing
		/// here reports when its value changes.
		/// </summary>
		public bool IsCoverCommenced
		{
			get
			{
				return !this.CoverStartLazy.Value.IsPreStart;
			}
		}

		/// <summary>
		/// Reads and writes ageBasedDiscountFlag, so that field and this property are the same
		/// value.
		/// </summary>
		public bool IsHospitalOnlyCover
		{
			get
			{
				return this.ageBasedDiscountFlag;
			}

			private set
			{
				this.SetProperty(ref this.ageBasedDiscountFlag, value, nameof(this.IsHospitalOnlyCover));
			}
		}

		public bool IsHospitalOnlyOverseasCover
		{
			get
			{
				return this.isHospitalOnlyOverseasCover;
			}

			private set
			{
				this.SetProperty(ref this.isHospitalOnlyOverseasCover, value, nameof(this.IsHospitalOnlyOverseasCover));
			}
		}

		/// <summary>
		/// Kept separate from HasArrearsDetails: setting one of the two flags leaves the other
		/// unchanged, and each raises its own notification.
		/// </summary>
		public bool IsInArrears
		{
			get
			{
				return this.isInArrears;
			}

			private set
			{
				this.SetProperty(ref this.isInArrears, value, nameof(this.IsInArrears));
			}
		}
	}
}
