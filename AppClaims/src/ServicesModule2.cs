/*
 * Configures the Autofac container for the claims app. Load runs four registration passes in a
 * fixed order: API clients, then services, then view models, then home cards. A separate static
 * method maps ResourceStrings route keys to types on a router the caller supplies. API client
 * interfaces are not built directly; factory lambdas produce them through ApiResolver,
 * DocumentDownloadApiFactory or ExternalApiFactory, so those factories must stay registered for
 * the clients to resolve. Most components get a new instance per resolution, while those marked
 * SingleInstance live and keep their state as long as the container, which the settable static
 * Container property exposes.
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
    /// Autofac Configuration.
    /// </summary>
    internal sealed class ServicesModule2 : Module
    {
        /// <summary>
        /// The application's root container.
        /// </summary>
        public static IContainer Container { get; set; }

        /// <summary>
        /// Registers the URL handlers.
        /// </summary>
        /// <param name="router">The link router.</param>
        public static void RegisterUrlHandlers(LinkRouterBase router)
        {
            // Each call ties one route key, read from ResourceStrings by number, to the type the
            // router should handle it with. The method does not depend on Load, so it can run
            // before or after the container is built, as long as a router is passed in.
            router.RegisterUrlHandler<ManageCoverViewModel>(ResourceStrings.GetString(5085));
            router.RegisterUrlHandler<ClaimServiceSelectionViewModel>(ResourceStrings.GetString(5112));
            router.RegisterUrlHandler<OffersViewModel>(ResourceStrings.GetString(5097));
            // Two different keys, here and on the next line, lead to the same HomeCoverViewModel
            // type.
            router.RegisterUrlHandler<HomeCoverViewModel>(ResourceStrings.GetString(5111));
            router.RegisterUrlHandler<HomeCoverViewModel>(ResourceStrings.GetString(7183));
            router.RegisterUrlHandler<InboxViewModel>(ResourceStrings.GetString(7382));
            router.RegisterUrlHandler<ClaimsHistoryViewModel>(ResourceStrings.GetString(7384));
            router.RegisterUrlHandler<IAuthenticationService2>(ResourceStrings.GetString(7198));
        }

        /// <summary>
        /// Registers the custom Autofac service providers.
        /// </summary>
        /// <param name="builder">Performing the registration.</param>
        protected override void Load(ContainerBuilder builder)
        {
            // Always call the base class to perform the default registrations as well.
            base.Load(builder);
            // Nothing is resolved during Load, so this order only matters in two cases: a service
            // registered in more than one pass, where Autofac uses the last registration by
            // default, and the order of items in an IEnumerable of that service.
            this.RegisterApis(builder);
            this.RegisterServices(builder);
            this.RegisterViewModels(builder);
            this.RegisterHomeCards(builder);
        }

        /// <summary>
        /// With no lifetime given, Autofac creates a new view model for every resolution. That
        /// means screen state is lost between navigations, except for the two SingleInstance
        /// registrations below.
        /// </summary>
        private void RegisterViewModels(ContainerBuilder builder)
        {
            builder.RegisterType<HomeCoverViewModel>();
            // Kept as one instance for the container's lifetime, so any PIN entry state it holds
            // persists across every screen that resolves it.
            builder.RegisterType<PinLoginViewModel>().SingleInstance();
            builder.RegisterType<WelcomeViewModel>();
            builder.RegisterType<OnboardingViewModel>();
            builder.RegisterType<DigitalIdentityViewModel>();
            builder.RegisterType<ClaimsHistoryViewModel>();
            builder.RegisterType<ClaimSuccessViewModel>();
            builder.RegisterType<ClaimReviewViewModel>();
            builder.RegisterType<ClaimFormViewModel2>();
            builder.RegisterType<ContactUsViewModel>();
            builder.RegisterType<ClaimRejectedViewModel2>();
            builder.RegisterType<ClaimPaidViewModel2>();
            builder.RegisterType<ClaimPendingViewModel2>();
            builder.RegisterType<ClaimPostedViewModel>();
            builder.RegisterType<AttachReceiptsViewModel>();
            builder.RegisterType<ProviderSearchViewModel5>();
            builder.RegisterType<PaymentOptionViewModel>();
            builder.RegisterType<PaymentReviewViewModel>();
            builder.RegisterType<PaymentConfirmationViewModel>();
            builder.RegisterType<DirectDebitViewModel>();
            builder.RegisterType<OneOffPaymentViewModel>();
            builder.RegisterType<PaymentMethodViewModel>();
            builder.RegisterType<ProviderDetailsViewModel>();
            // Also a container-wide singleton, and the only other one among the view models
            // besides PinLoginViewModel.
            builder.RegisterType<LicencesViewModel>().SingleInstance();
            builder.RegisterType<ICancellable>();
            builder.RegisterType<ExtrasViewModel>();
            builder.RegisterType<ServiceDetailViewModel>();
            builder.RegisterType<ManageCoverViewModel>();
            builder.RegisterType<InboxViewModel>();
            builder.RegisterType<WebContentViewModel>();
            builder.RegisterType<OffersViewModel>();
            builder.RegisterType<PaymentHistoryViewModel>();
            builder.RegisterType<ClaimServiceSelectionViewModel>();
            builder.RegisterType<PromotionViewModel>();
            builder.RegisterType<PromotionListViewModel>();
            builder.RegisterType<ChangePinViewModel>();
            builder.RegisterType<SettingsViewModel>();
            builder.RegisterType<ContactSettingsViewModel>();
            builder.RegisterType<CommsPreferencesViewModel>();
            builder.RegisterType<DigitalCardViewModel>();
            builder.RegisterType<PhoneNumberViewModel>();
            builder.RegisterType<ResidentialAddressViewModel>();
            builder.RegisterType<AddressLookupViewModel>();
            builder.RegisterType<EssentialContactPreference>();
            builder.RegisterType<OtherTopicsPreference>();
            builder.RegisterType<ChatViewModel>();
            builder.RegisterType<PopupScreenViewModel>();
            builder.RegisterType<PdfViewerViewModel>();
            builder.RegisterType<PinSetupViewModel>();
            builder.RegisterType<OnboardingViewModel>();
            builder.RegisterType<OnboardingErrorViewModel>();
            builder.RegisterType<PrivacyPolicyViewModel>();
            builder.RegisterType<ContactViewModel>();
            builder.RegisterType<PolicyListViewModel>();
            builder.RegisterType<AccountSecurityViewModel>();
            builder.RegisterType<LogoutViewModel>();
            builder.RegisterType<UnsubmittedClaimDetailsViewModel>();
            builder.RegisterType<PostalAddressViewModel>();
            builder.RegisterType<ProviderMapViewModel>();
            builder.RegisterType<ProviderListViewModel>();
            builder.RegisterType<CoverInformationModule>();
            builder.RegisterType<DomesticGpPromoViewModel>();
        }

        /// <summary>
        /// Registering with As&lt;T&gt; replaces the default self-registration. For example,
        /// MembershipService2 can then only be resolved as MembershipService, not by its own type.
        /// </summary>
        private void RegisterServices(ContainerBuilder builder)
        {
            builder.RegisterType<MainThreadDispatcher>().As<IMainThreadDispatcher>();
            // One instance per lifetime scope. When it is resolved straight from the root
            // container, this acts like a singleton for root resolutions.
            builder.RegisterType<MembershipCache>().As<ICacheService>().InstancePerLifetimeScope();
            builder.RegisterType<AuthenticationService2>().As<IAuthenticationService2>();
            builder.RegisterType<ClaimNavigation>().As<IClaimNavigation>();
            // Both interfaces share a single SingleInstance registration, so logout and
            // authentication calls reach the same object and its state.
            builder.RegisterType<AuthenticationService3>().As<ILogoutService>().As<IAuthenticationService>().SingleInstance();
            builder.RegisterType<OnboardingStatusService>().As<IOnboardingStatus>();
            builder.RegisterType<ExpiringQueue<SyncRecord>>().As<IRetryableQueue<SyncRecord>>();
            builder.RegisterType<MembershipService2>().As<MembershipService>().SingleInstance();
            builder.RegisterType<AustraliaLocationChecker>().As<LocationClassifier>();
            builder.RegisterType<ExtrasUsageService>().As<IExtrasUsageService>();
            builder.RegisterType<NearestCentreService>().As<INearestCentreService>().SingleInstance();
            // Registering it as IStartable makes Autofac create it and call Start when the
            // container is built, not when something first asks for VersionChecker.
            builder.RegisterType<VersionCheckStartup>().As<VersionChecker>().As<IStartable>().SingleInstance();
            builder.RegisterType<GarvaRelRedirector>().As<IGarvaRelRedirector>();
            builder.RegisterType<NearestCentreService>().As<INearestCentreService>().SingleInstance();
            builder.RegisterType<RedirectionService>().As<IRemoteConfiguration>().SingleInstance();
            builder.RegisterType<InboxService>().As<IInboxService>();
            builder.RegisterType<InboxRemoteSource>().As<IRemoteSource<InboxService.Payload>>();
            builder.RegisterType<ClaimHistoryCache>().As<IClaimsCache>().SingleInstance();
            builder.RegisterType<ClaimModalityService>().As<IClaimsLookupService>().SingleInstance();
            builder.RegisterType<ClaimsStatisticsService>().As<IClaimsStatisticsService>();
            builder.RegisterType<PersonPreferences>().As<IContactDetails>().SingleInstance();
            builder.RegisterType<PnsHandleRegistrar>().As<PushRegistrationService>().SingleInstance();
            builder.RegisterType<PushJobHandler>().As<JobHandlerBase>();
            builder.RegisterType<MessageRepository>().As<IMessageRepository>();
            builder.RegisterType<MarkdownRenderer>().As<IHelpContentRenderer>();
            builder.RegisterType<SavedClaimStore>().As<ISavedClaimStore>().SingleInstance();
            // The factory runs on each resolution and passes the FileCache a remote source and
            // cipher that are resolved immediately. The Lazy wrappers hold values that already
            // exist, so neither dependency is deferred. The file path sits under the platform
            // cache directory and uses a name from ResourceStrings, and the span passed in is
            // seven days.
            builder.Register(context => new FileCache<InboxService.Payload>(
                    new Lazy<IRemoteSource<InboxService.Payload>>(context.Resolve<IRemoteSource<InboxService.Payload>>()),
                    new Lazy<IStreamCipher>(context.Resolve<IStreamCipher>()),
                    Path.Combine(FileSystem.Current.CacheDirectory, ResourceStrings.GetString(7490)),
                    TimeSpan.FromDays(7)))
                .As<IFileCache<InboxService.Payload>>();
            // ProviderSearchService is exposed only as BoundaryService. Code that needs it must
            // ask for BoundaryService.
            builder.RegisterType<ProviderSearchService>().As<BoundaryService>();
            // Single instance, so any arrears state it caches is shared by everything that
            // resolves CoverMembershipService.
            builder.RegisterType<PaymentArrearsService>().As<CoverMembershipService>().SingleInstance();
            builder.RegisterType<NotificationService>().As<INotificationService>();
            builder.RegisterType<QueuedClaim2>().As<IClaimUploadQueue>();
            builder.RegisterType<ClaimSubmitJob>().As<ClaimQueueItem>();
            // One registration exposes two interfaces, but no lifetime is set. Each resolution of
            // either interface therefore creates its own queue instance rather than sharing one.
            builder.RegisterType<ExpiringQueue<QueuedClaim2.QueuedClaim>>()
                .As<IRetryableQueue<QueuedClaim2.QueuedClaim>>()
                .As<IAsyncStack<QueuedClaim2.QueuedClaim>>();
            builder.RegisterType<AccountSessionManager>().As<IAccountManagementFlow>();
            builder.RegisterType<StartupRouter>().As<StartupRouterBase>();
            builder.RegisterType<ValidatedCardHolder>().As<CardValidationBase>().SingleInstance();
            // The library's shared default messenger. Every IMessenger consumer sends and receives
            // on the same instance, and it holds recipients through weak references, so
            // registering with it does not keep a recipient alive.
            builder.RegisterInstance(WeakReferenceMessenger.Default).As<IMessenger>();
        }

        /// <summary>
        /// The factories are registered first so that the lambdas below can resolve them. The API
        /// interfaces are only created when first requested.
        /// </summary>
        private void RegisterApis(ContainerBuilder builder)
        {
            // WithAttributeFiltering lets constructor parameters marked with Autofac filter
            // attributes, such as KeyFilter, be filled from keyed or metadata-tagged registrations
            // rather than the default one.
            builder.RegisterType<OidcHttpClientFactory>().As<IOidcHttpClientFactory>().WithAttributeFiltering().SingleInstance();
            builder.RegisterType<ApiResolver>().WithAttributeFiltering().SingleInstance();
            builder.RegisterType<DocumentDownloadApiFactory>().WithAttributeFiltering().SingleInstance();
            // Registered as its own type with no lifetime, so each Resolve call below builds a
            // separate factory using the named parameter it is given.
            builder.RegisterType<ExternalApiFactory>().WithAttributeFiltering();
            builder.RegisterType<OidcClientProvider>().As<IOidcClientProvider>();
            builder.RegisterType<RetryPolicyFactory>().As<IHttpPolicyFactory>();
            // Both policy factories are registered as IHttpPolicyFactory. Resolving a single
            // instance returns this later one, while resolving IEnumerable<IHttpPolicyFactory>
            // returns both in registration order.
            builder.RegisterType<RateLimitPolicyFactory>().As<IHttpPolicyFactory>();
            builder.RegisterType<PinningKeyProvider>().As<PinningKeyProviderBase>();
            builder.RegisterType<SiblingTokenIssuer>().As<ISiblingTokenIssuer>();
            builder.RegisterType<ChatTokenService>().As<IMessagingTokenProvider>();
            // No lifetime is set, so CreateClient on the singleton ApiResolver runs again every
            // time IClaimApi is resolved. The same pattern holds for each client registered below.
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IClaimApi>()).As<IClaimApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IContactApi>()).As<IContactApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IDocumentApi>()).As<IDocumentApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IFindProviderApi>()).As<IFindProviderApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IIdentityManagementApi>()).As<IIdentityManagementApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<ILivePersonApi>()).As<ILivePersonApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IMembershipApi>()).As<IMembershipApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IOshcApi>()).As<IOshcApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IPaymentApi>()).As<IPaymentApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IPersonApi>()).As<IPersonApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IProductsApi>()).As<IProductsApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IProviderApi>()).As<IProviderApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IPushNotificationApi>()).As<IPushNotificationApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<ISystemApi>()).As<ISystemApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IFeedbackApi>()).As<IFeedbackApi>();
            builder.Register(context => context.Resolve<ApiResolver>().CreateClient<IChatApi>()).As<IChatApi>();
            // The document download client comes from its own singleton factory, not from
            // ApiResolver.
            builder.Register(context => context.Resolve<DocumentDownloadApiFactory>().CreateDocumentDownloadApi()).As<IDocumentDownloadApi>();
            // NamedParameter passes a constructor argument by parameter name, and the name comes
            // from ResourceStrings. The value is a configuration key, so this factory instance
            // targets the search endpoint that key identifies.
            builder.Register(context => context
                    .Resolve<ExternalApiFactory>(new NamedParameter(ResourceStrings.GetString(7492), ConfigurationKeys.AzureSearchUrl))
                    .CreateApi<IAzureFindProviderApi>())
                .As<IAzureFindProviderApi>();
            builder.Register(context => context
                    .Resolve<ExternalApiFactory>(new NamedParameter(ResourceStrings.GetString(7509), ConfigurationKeys.PharmacySearchUrl))
                    .CreateApi<IAzurePharmacySearchApi>())
                .As<IAzurePharmacySearchApi>();
            // The Uri is parsed from a resource string each time this is resolved. The Uri
            // constructor throws if that string is not a valid absolute URI, and the error
            // surfaces at resolution, not when the container is built.
            builder.Register(context => context
                    .Resolve<ExternalApiFactory>(new NamedParameter(ResourceStrings.GetString(7530), new Uri(ResourceStrings.GetString(7542))))
                    .CreateApi<IGoogleDirectionsApi>())
                .As<IGoogleDirectionsApi>();
            builder.RegisterType<FileDownloader>().As<IFileDownloader>();
        }

        /// <summary>
        /// All ten cards are registered under AlertingItem, so resolving
        /// IEnumerable&lt;AlertingItem&gt; yields them in the order of these lines, and resolving a
        /// single AlertingItem yields the last one. Reordering these lines changes that sequence,
        /// and each card is created anew on every resolution.
        /// </summary>
        private void RegisterHomeCards(ContainerBuilder builder)
        {
            builder.RegisterType<CoverHomeViewModel>().As<AlertingItem>();
            builder.RegisterType<DigitalCardViewModel3>().As<AlertingItem>();
            builder.RegisterType<ExtrasHomeItem>().As<AlertingItem>();
            builder.RegisterType<PaymentsHomeScreenItem>().As<AlertingItem>();
            builder.RegisterType<ClaimsHomeViewModel>().As<AlertingItem>();
            builder.RegisterType<RewardsHomeScreenItem>().As<AlertingItem>();
            builder.RegisterType<DomesticGpHomeItem>().As<AlertingItem>();
            builder.RegisterType<ChemistDeliveryShortcut>().As<AlertingItem>();
            builder.RegisterType<ProviderMenuViewModel>().As<AlertingItem>();
            builder.RegisterType<NearestCentreContactItem>().As<AlertingItem>();
        }
    }
}
