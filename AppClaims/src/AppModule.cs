/*
 * Builds the app's Autofac dependency graph. Load runs four registration passes, for API clients,
 * services, view models and home-screen items, and each pass adds to the same ContainerBuilder.
 * Types without a lifetime call get Autofac's default of a new instance per resolve, while
 * SingleInstance types are shared by everything resolved from the container. Typed API clients are
 * created on demand by lambdas that resolve a factory and ask it for the interface. The static
 * Container property holds a built container for code that cannot take constructor injection, and
 * RegisterUrlHandlers binds URL keys to handler types on a router supplied by the caller.
 */
using System;
using System.IO;
using Autofac;
using Autofac.Features.AttributeFilters;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Storage;

namespace App.Claims
{
    /// <summary>
    /// Registers the application's services, view models and APIs.
    /// </summary>
   internal sealed class AppModule : Autofac.Module
    {
        /// <summary>
        /// Static backing field, so one container is shared process-wide; it stays null until some
        /// caller assigns Container, and nothing in this module builds or sets it.
        /// </summary>
        private static IContainer container;
        public static IContainer Container
        {
            get
            {
                return container;
            }
            
            set
            {
                container = value;
            }
        }

        /// <summary>
        /// Not called from Load, so a caller must run it on its router separately. Each call pairs
        /// a key from StringTable3 with a handler type, and most of those types are view models
        /// registered below. The last handler is the IAccountManagementService interface, which
        /// AddServices maps to AuthenticationService.
        /// </summary>
        public static void RegisterUrlHandlers(IUrlClickRouter config)
        {
            config.RegisterUrlHandler<ManageCoverViewModel>(StringTable3.Get(18817));
            config.RegisterUrlHandler<StartClaimViewModel>(StringTable3.Get(18498));
            config.RegisterUrlHandler<ClaimEstimateRedirector>(StringTable3.Get(19429));
            config.RegisterUrlHandler<HomeScreenViewModel>(StringTable3.Get(18613));
            config.RegisterUrlHandler<InboxViewModel>(StringTable3.Get(18504));
            config.RegisterUrlHandler<ClaimsHistoryViewModel>(StringTable3.Get(18621));
            config.RegisterUrlHandler<IAccountManagementService>(StringTable3.Get(18568));
        }

        /// <summary>
        /// Loads the specified module registrations.
        /// </summary>
        /// <param name="builder">The builder.</param>
        protected override void Load(ContainerBuilder builder)
        {
            // Runs the base Module.Load before this module's own registrations are added.
            base.Load(builder);

            // The four passes register distinct service types, with no type registered in more
            // than one pass, so this order does not change which registration is the default for
            // any service.
            this.AddApis(builder);
            this.AddServices(builder);
            this.AddViewModels(builder);
            this.AddHomeItems(builder);
        }

        /// <summary>
        /// Adds the view models.
        /// </summary>
        /// <param name="builder">The builder.</param>
        private void AddViewModels(ContainerBuilder builder)
        {
            // Registrations with no lifetime call are per-dependency: each navigation or resolve
            // gets a fresh view model with no state carried over from an earlier one.
            builder.RegisterType<HomeScreenViewModel>();
            // SingleInstance keeps one lock-screen view model for the container's life, so any
            // state it holds survives between showings.
            builder.RegisterType<LockScreenViewModel>().SingleInstance();
            builder.RegisterType<WelcomeViewModel>();
            builder.RegisterType<OnboardingViewModel>();
            builder.RegisterType<DigitalIdentityViewModel>();
            builder.RegisterType<ClaimsHistoryViewModel>();
            builder.RegisterType<ClaimSuccessViewModel>();
            builder.RegisterType<MedicalDoctorClaimViewModel>();
            builder.RegisterType<ClaimFormDownloadViewModel>();
            builder.RegisterType<ContactUsViewModel>();
            builder.RegisterType<ClaimRejectedViewModel>();
            builder.RegisterType<ClaimPaidViewModel>();
            builder.RegisterType<ClaimPendingViewModel>();
            builder.RegisterType<ClaimFormViewModel>();
            builder.RegisterType<ClaimAttachViewModel>();
            builder.RegisterType<FindProviderViewModel>();
            builder.RegisterType<PaymentPageViewModel>();
            builder.RegisterType<PaymentReviewViewModel>();
            builder.RegisterType<PaymentConfirmationViewModel>();
            builder.RegisterType<DirectDebitSetupViewModel>();
            builder.RegisterType<OneOffPaymentViewModel>();
            builder.RegisterType<CreditCardInputViewModel>();
            builder.RegisterType<ProviderDetailsViewModel>();
            // Shared like the lock screen: every resolve of LicencesViewModel returns the same
            // instance.
            builder.RegisterType<LicencesViewModel>().SingleInstance();
            builder.RegisterType<ExtrasViewModel>();
            builder.RegisterType<ExtrasIntermediateViewModel>();
            builder.RegisterType<ExtrasLeafViewModel>();
            builder.RegisterType<ManageCoverViewModel>();
            builder.RegisterType<InboxViewModel>();
            builder.RegisterType<StartupViewModel>();
            builder.RegisterType<ClaimEstimateRedirector>();
            builder.RegisterType<PaymentOutageViewModel>();
            builder.RegisterType<FeedbackViewModel>();
            builder.RegisterType<DeviceDetailsViewModel>();
            builder.RegisterType<StartClaimViewModel>();
            builder.RegisterType<PromotionViewModel>();
            builder.RegisterType<PreferenceViewModel>();
            builder.RegisterType<NotificationSettingsViewModel>();
            builder.RegisterType<SettingsViewModel>();
            builder.RegisterType<ContactSettingsViewModel>();
            builder.RegisterType<CommsPreferencesViewModel>();
            builder.RegisterType<DigitalCardSettingsViewModel>();
            builder.RegisterType<PhoneNumberViewModel>();
            builder.RegisterType<ResidentialAddressViewModel>();
            builder.RegisterType<AlternateAddressEditor>();
            builder.RegisterType<CommPrefEssentialSetting>();
            builder.RegisterType<OtherTopicsPreference>();
            builder.RegisterType<ChatViewModel>();
            builder.RegisterType<PopupViewModel>();
            builder.RegisterType<PdfViewModel>();
            builder.RegisterType<SetPinViewModel>();
            builder.RegisterType<SettingsChangePinViewModel>();
            builder.RegisterType<OnboardingViewModel>();
            builder.RegisterType<ErrorViewModel>();
            builder.RegisterType<UnderAgePolicyViewModel>();
            builder.RegisterType<ContactViewModel>();
            builder.RegisterType<PolicyViewModel>();
            builder.RegisterType<AccountManagementViewModel>();
            builder.RegisterType<ForceLogoutViewModel>();
            builder.RegisterType<UnsubmittedClaimDetailsViewModel>();
            builder.RegisterType<AccountManageViewModel>();
            builder.RegisterType<ResultLinkViewModel>();
            builder.RegisterType<ExternalLinkViewModel>();
            builder.RegisterType<CoverInformationBannerService>();
            builder.RegisterType<DomesticGpPromoViewModel>();
        }

        /// <summary>
        /// Adds Api services
        /// </summary>
        /// <param name="builder">Autofac container builder</param>
        private void AddApis(ContainerBuilder builder)
        {
            // WithAttributeFiltering lets constructor parameters of these types use Autofac filter
            // attributes such as KeyFilter; without it such attributes are ignored. SingleInstance
            // means one HTTP client provider backs every API client the factories create.
            builder.RegisterType<AuthenticatedHttpClientProvider>().As<IOidcHttpClientProvider>().WithAttributeFiltering().SingleInstance();
            builder.RegisterType<RefitApiClientFactory>().WithAttributeFiltering().SingleInstance();
            builder.RegisterType<DocumentDownloadApiFactory>().WithAttributeFiltering().SingleInstance();
            // Not a singleton, because each external API below resolves its own factory with a
            // different NamedParameter, so every resolve builds a factory bound to that API's
            // address value.
            builder.RegisterType<ExternalApiFactory>().WithAttributeFiltering();
            builder.RegisterType<OidcClientFactory>().As<IOidcClientProvider>();
            builder.RegisterType<RetryPolicyFactory>().As<IRetryPolicyFactory>();
            // PreserveExistingDefaults keeps RetryPolicyFactory as the default
            // IRetryPolicyFactory; this registration only shows up when all implementations are
            // resolved, for example through IEnumerable<IRetryPolicyFactory>.
            builder.RegisterType<RateLimitPolicyProvider>().As<IRetryPolicyFactory>().PreserveExistingDefaults();
            builder.RegisterType<PinningKeyService>().As<IPinningService>();
            builder.RegisterType<IdentityTokenService>().As<ISiblingTokenIssuer>();

            //Api
            builder.Register(context =>
            {
                // Each lambda runs on every resolve of its interface, so a new Refit client is
                // created each time, while the RefitApiClientFactory that creates it is the shared
                // singleton registered above.
                return context.Resolve<RefitApiClientFactory>().CreateClient<IClaimApi>();
            }).As<IClaimApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IContactApi>();
            }).As<IContactApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IDocumentApi>();
            }).As<IDocumentApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IFindProviderApi>();
            }).As<IFindProviderApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IIdentityManagementApi>();
            }).As<IIdentityManagementApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<ILivePersonApi>();
            }).As<ILivePersonApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IMembershipApi>();
            }).As<IMembershipApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IOshcApi>();
            }).As<IOshcApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IPaymentApi>();
            }).As<IPaymentApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IPersonApi>();
            }).As<IPersonApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IProductsApi>();
            }).As<IProductsApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IProviderApi>();
            }).As<IProviderApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IPushNotificationApi>();
            }).As<IPushNotificationApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<ISystemApi>();
            }).As<ISystemApi>();
            builder.Register(context =>
            {
                return context.Resolve<RefitApiClientFactory>().CreateClient<IFeedbackApi>();
            }).As<IFeedbackApi>();
            builder.Register(context =>
            {
                // Downloads get their own singleton factory rather than the Refit one used for the
                // other APIs.
                return context.Resolve<DocumentDownloadApiFactory>().CreateDocumentDownloadApi();
            }).As<IDocumentDownloadApi>();
            builder.Register(context =>
            {
                // NamedParameter fills the ExternalApiFactory constructor parameter whose name
                // matches the looked-up string, here with a configuration key rather than a
                // literal address.
                return context.Resolve<ExternalApiFactory>(new NamedParameter(StringTable3.Get(19264), ConfigurationKeys.AzureSearchUrl)).CreateApi<IAzureFindProviderApi>();
            }).As<IAzureFindProviderApi>();
            builder.Register(context =>
            {
                return context.Resolve<ExternalApiFactory>(new NamedParameter(StringTable3.Get(19228), ConfigurationKeys.PharmacySearchUrl)).CreateApi<IAzurePharmacySearchApi>();
            }).As<IAzurePharmacySearchApi>();
            builder.Register(context =>
            {
                // This one passes a Uri built from a StringTable3 value instead of a configuration
                // key; if that value is not a valid absolute URI, the Uri constructor throws when
                // IGoogleDirectionsApi is resolved, not when the container is built.
                return context.Resolve<ExternalApiFactory>(new NamedParameter(StringTable3.Get(19165), new Uri(StringTable3.Get(19955)))).CreateApi<IGoogleDirectionsApi>();
            }).As<IGoogleDirectionsApi>();

            builder.RegisterType<FileDownloadService>().As<IDocumentDownloader>();
        }

        /// <summary>
        /// Adds the services.
        /// </summary>
        /// <param name="builder">The builder.</param>
        private void AddServices(ContainerBuilder builder)
        {
            // Per-dependency: each consumer gets its own dispatcher instance.
            builder.RegisterType<MainThreadDispatcher>().As<IMainThreadDispatcher>();
            // InstancePerLifetimeScope gives one CacheStore per lifetime scope; anything resolved
            // straight from the root container shares the root's single instance.
            builder.RegisterType<CacheStore>().As<ICacheService2>().InstancePerLifetimeScope();
            builder.RegisterType<OidcLoginService>().As<IAuthService>();
            builder.RegisterType<ClaimDetailNavigator>().As<IClaimNavigation2>();
            // One SessionManager object serves both ISessionService and IPolicyLinking, so state
            // set through one interface is visible through the other.
            builder.RegisterType<SessionManager>().As<ISessionService>().As<IPolicyLinking>().SingleInstance();
            builder.RegisterType<OnboardingStatus>().As<IOnboardingService>();
            builder.RegisterType<ExpiringQueue<ClaimItem2>>().As<IRetryQueue<ClaimItem2>>();
            builder.RegisterType<MembershipService>().As<IMembershipSession>().SingleInstance();
            builder.RegisterType<AustraliaLocationChecker>().As<ILocationService>();
            builder.RegisterType<ExtrasUsageService>().As<IExtrasUsageService>();
            builder.RegisterType<NearestCentreFinder>().As<INearestBranchService>().SingleInstance();
            // Registered as IStartable, so Autofac creates this singleton and calls Start when the
            // container is built. It is the same instance later returned for IVersionChecker.
            builder.RegisterType<VersionCheckService>().As<IVersionChecker>().As<IStartable>().SingleInstance();
            builder.RegisterType<RedirectService>().As<IRedirectService>();
            builder.RegisterType<NearestCentreFinder>().As<INearestBranchService>().SingleInstance();
            builder.RegisterType<ConfigurationService>().As<IConfigurationService>().SingleInstance();
            builder.RegisterType<InboxDocumentService>().As<IInboxClient>();
            // Nested FileKey type of InboxDocumentService is the key for both this downloader and
            // the file cache built below, so the two generic closings must match.
            builder.RegisterType<DocumentDownloader>().As<IFileDownloader<InboxDocumentService.FileKey>>();
            builder.RegisterType<ClaimsCache>().As<IClaimCache>().SingleInstance();
            builder.RegisterType<ClaimModalityProvider>().As<IModalityService>().SingleInstance();
            builder.RegisterType<ClaimStatisticsService>().As<IStatisticsService>();
            // A view model type registered as a shared IPersonContactInfo service, so every
            // consumer sees one contact-details object.
            builder.RegisterType<ContactDetailsViewModel>().As<IPersonContactInfo>().SingleInstance();
            builder.RegisterType<JobRunnerStub>().As<JobRunnerBase>();
            builder.RegisterType<PushNotificationService>().As<IPushNotificationRegistration>();
            builder.RegisterType<PnsHandleUpdateService>().As<IDateRefresher>();
            builder.RegisterType<PushNotificationHandler>().As<IStatusHubLogger>();
            builder.RegisterType<MessageService>().As<IMessageRepository>();
            builder.RegisterType<MarkdownRenderer>().As<IHtmlProvider>();
            builder.RegisterType<ClaimPersistenceService>().As<ISavedClaimStore>().SingleInstance();
            builder.Register(context =>
            {
                // Both dependencies are resolved right away when the lambda runs and then wrapped
                // in Lazy, so resolution is not deferred. Files go under a subfolder of the MAUI
                // app cache directory, and a span of seven days is passed as the last argument.
                // With no lifetime call, a new cache object is built on each resolve.
                return new FileCacheStore<InboxDocumentService.FileKey>(
                    new Lazy<IFileDownloader<InboxDocumentService.FileKey>>(context.Resolve<IFileDownloader<InboxDocumentService.FileKey>>()),
                    new Lazy<ICipherService>(context.Resolve<ICipherService>()),
                    Path.Combine(FileSystem.Current.CacheDirectory, StringTable3.Get(19372)),
                    TimeSpan.FromDays(7d));
            }).As<IFileCache<InboxDocumentService.FileKey>>();
            builder.RegisterType<ProviderSearchService>().As<IProviderSearch>();
            // CentreRepository is the shared IPaymentService, so all payment consumers use one
            // instance.
            builder.RegisterType<CentreRepository>().As<IPaymentService>().SingleInstance();
            builder.RegisterType<LocalNotificationService>().As<ILocalNotifier>();
            builder.RegisterType<ClaimQueue>().As<IClaimQueue>();
            builder.RegisterType<QueuedClaimJobProcessor>().As<ClaimPushJob>();
            // One registration serves both the retry-queue and async-stack interfaces. Because it
            // is per-dependency, resolving each interface separately gives two distinct queues,
            // not one shared queue.
            builder.RegisterType<ExpiringQueue<ClaimQueue.QueuedClaim>>().As<IRetryQueue<ClaimQueue.QueuedClaim>>().As<IAsyncStack<ClaimQueue.QueuedClaim>>();
            builder.RegisterType<AuthenticationService>().As<IAccountManagementService>();
            builder.RegisterType<StartupRouter>().As<IStartupDestinationProvider>();
            builder.RegisterType<CardValidationState>().As<ICreditCardValidator>().SingleInstance();
            // Registers the library's process-wide default messenger instance, so every IMessenger
            // consumer sends and receives through the same object, which keeps recipients only by
            // weak reference.
            builder.RegisterInstance(WeakReferenceMessenger.Default).As<IMessenger>();
        }

        /// <summary>
        /// Adds the home screen items.
        /// </summary>
        /// <param name="builder">The builder.</param>
        private void AddHomeItems(ContainerBuilder builder)
        {
            // Every home item is registered as IHomeViewModel. Resolving
            // IEnumerable<IHomeViewModel> yields all eight in registration order, while resolving
            // a single IHomeViewModel returns the last one registered,
            // NearestCentreHomeItemViewModel.
            builder.RegisterType<CoverSummaryViewModel>().As<IHomeViewModel>();
            builder.RegisterType<DigitalCardMenuItem>().As<IHomeViewModel>();
            builder.RegisterType<ExtrasMenuViewModel>().As<IHomeViewModel>();
            builder.RegisterType<PaymentsMenuViewModel>().As<IHomeViewModel>();
            builder.RegisterType<ClaimsHomeMenuItem>().As<IHomeViewModel>();
            builder.RegisterType<DomesticGpItemViewModel>().As<IHomeViewModel>();
            builder.RegisterType<FindProviderMenuItem>().As<IHomeViewModel>();
            builder.RegisterType<NearestCentreHomeItemViewModel>().As<IHomeViewModel>();
        }
    }
}
