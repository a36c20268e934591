/*
 * Assembles the app's Autofac container and exposes it through a static property. Build registers
 * components in a fixed sequence: fixed instances and keystores, then modules, HTTP handler
 * pipelines, services and factories, and finally the deep-link router and date formatter. It then
 * builds the container and keeps it in a static field. The handler section composes three keyed
 * HttpMessageHandler chains that each end in a PinnedMessageHandler. The factory section fills a
 * navigation service from the route table at the end of the class and maps claim steps to screen
 * types. Container returns the stored container after publishing it to ServicesModule2.
 */
namespace App.Claims;

using System;
using System.Net.Http;
using Autofac;
using Bravavel.Mobile.Framework.Android.Connectivity.Additions;
using Bravavel.Mobile.Framework.Diagnostics.Logging;
using Bravavel.Mobile.Framework.MessageBus.Additions;
using Bravavel.Mobile.Framework.Shared.Connectivity.Interfaces;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.Framework.Storage.InsecureStorage;
using Bravavel.Mobile.Framework.Storage.SecureStorage;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using IdentityModel.OidcClient.Browser;

/// <summary>
/// Builds and holds the dependency injection container.
/// </summary>
public static class ContainerSetup
{
    /// <summary>
    /// Gets the container.
    /// </summary>
    /// <value>
    /// The container.
    /// </value>
    public static IContainer Container
    {
        get
        {
            // Runs before the field is read, so whatever initialization EnsureInitialized performs
            // has completed first. If InternalContainer has still not been assigned by Build, this
            // getter returns null and also publishes null.
            MainApplication.EnsureInitialized();
            // Reassigned on every read, so ServicesModule2 always sees the container most recently
            // stored by Build.
            ServicesModule2.CurrentContainer = InternalContainer;
            return InternalContainer;
        }
    }

    /// <summary>
    /// Builds the container.
    /// </summary>
    /// <returns>A container.</returns>
    public static IContainer Build(Android.App.Application application)
    {
        // See http://docs.autofac.org/en/latest/getting-started/index.html for more information.
        var builder = new ContainerBuilder();

        // Where two registrations expose the same service, Autofac resolves the later one by
        // default, so this sequence decides which registration wins for a shared service.
        RegisterInstances(builder, application);
        RegisterModules(builder);
        RegisterHandlers(builder, application);
        RegisterServices(builder, application);
        RegisterFactories(builder);

        // The router is registered per dependency, so every resolve creates a new router, and
        // OnActivated passes each new instance to RegisterUrlHandlers before the caller receives
        // it.
        builder
            .RegisterType<DeepLinkRouter>()
            .As<LinkRouterBase>()
            .OnActivated(x => ServicesModule2.RegisterUrlHandlers(x.Instance));

        builder
            .RegisterType<AndroidDateFormatter>()
            .As<IDateFormatter>();

        // A ContainerBuilder can only be built once. Autofac starts the IStartable registrations
        // below as part of this call, so their Start methods run before Build returns.
        InternalContainer = builder.Build();

        return InternalContainer;
    }

    private static void RegisterServices(
        ContainerBuilder containerBuilder,
        Android.App.Application application)
    {
        // The lambda runs on each resolve and creates a new persistence object. It is named by a
        // resource string, and its logging and cipher dependencies are passed as Lazy, so they are
        // resolved only when first used.
        containerBuilder
            .Register(context => new ServiceEntry<QueuedClaim2.QueuedClaim>(ResourceStrings.GetString(17504), context.Resolve<Lazy<ILoggingService>>(), context.Resolve<Lazy<IStreamCipher>>()))
            .As<IQueuePersistence<QueuedClaim2.QueuedClaim>>();

        containerBuilder
            .Register(context => new ServiceEntry<CacheRecord>(ResourceStrings.GetString(17550), context.Resolve<Lazy<ILoggingService>>(), context.Resolve<Lazy<IStreamCipher>>()))
            .As<IQueuePersistence<CacheRecord>>();

        // Types marked SingleInstance share one object for the container's lifetime. Types without
        // it get a new object on every resolve.
        containerBuilder.RegisterType<UpdatePreserver>().As<IServiceStarter>().SingleInstance();
        containerBuilder.RegisterType<AndroidDeviceService>().As<IDeviceCapabilities>();
        containerBuilder.RegisterType<AppConnectivity>().As<IConnectivity>().SingleInstance();
        // One singleton serves both interfaces, so both dialog abstractions see the same state.
        containerBuilder.RegisterType<DialogService2>().As<IDialogService>().As<IExtendedDialogService>().SingleInstance();
        containerBuilder.RegisterType<AndroidAppMessenger>().As<IAppMessenger>().SingleInstance();
        containerBuilder.RegisterType<MessageConverter>().As<IMessageConverter>().SingleInstance();
        containerBuilder.RegisterType<SharedMessenger>().As<ISharedMessenger>().SingleInstance();
        containerBuilder.RegisterType<AndroidAppPathProvider>().As<AppPathProvider>();
        containerBuilder.RegisterType<AndroidPdfViewer>().As<CoverDetailsService>();
        containerBuilder.RegisterType<ImageResizer>().As<IImageService>();
        containerBuilder.RegisterType<AttachmentUploader>().As<IAttachmentUploader>();
        containerBuilder.RegisterType<AttachmentSourceProvider>().As<IAttachmentSourceProvider>();
        containerBuilder.RegisterType<ExtrasDescriptionProvider>().As<IExtrasDescriptionProvider>();
        containerBuilder.RegisterType<MapNavigator>().As<IMapLauncher>();
        containerBuilder.RegisterType<AndroidSessionService>().As<ISessionService>();
        containerBuilder.RegisterType<NotificationService>().As<INotificationService2>();
        containerBuilder.RegisterType<AndroidLocationService>().As<ILocationService>().SingleInstance();
        containerBuilder.RegisterType<LicencesProvider>().As<LicencesService>().SingleInstance();
        containerBuilder.RegisterType<IconLoader>().As<IIconLoader>().SingleInstance();
        containerBuilder.RegisterType<BackgroundQueueScheduler>().As<IJobQueueProcessor>();
        containerBuilder.RegisterType<AppRatingPrompt>().As<IConnectivityService>().SingleInstance();
        // A single DigitalCardService instance is both the DigitalCardService2 service and an
        // IStartable, so the object started at build time is the same one consumers resolve.
        containerBuilder.RegisterType<DigitalCardService>().As<DigitalCardService2>().As<IStartable>().SingleInstance();
        containerBuilder.RegisterType<AndroidPlatformService>().As<IPlatformService>();
        // A second IStartable registration; Autofac starts every IStartable, not just the last one
        // registered.
        containerBuilder.RegisterType<BubbleService>().As<IStartable>().SingleInstance();

        // The factory passes only Lazy wrappers, so building the analytics tracker does not force
        // the keystores or the membership service to be created.
        containerBuilder
            .Register(context => new TealiumAnalyticsService(
                context.Resolve<Lazy<ILoggingService>>(),
                context.Resolve<Lazy<IAppLifetimeSharedKeystore>>(),
                context.Resolve<Lazy<ISecureKeyStore>>(),
                context.Resolve<Lazy<MembershipService>>()))
            .As<IAnalyticsTracker>()
            .SingleInstance();

        containerBuilder
            .Register(context =>
            {
                // The Android application is captured from Build's argument. The other
                // dependencies stay lazy until the manager uses them.
                var appLockManager = new AppLockManager(
                    application,
                    context.Resolve<Lazy<ISecureKeyStore>>(),
                    context.Resolve<Lazy<IRemoteConfiguration>>(),
                    context.Resolve<Lazy<ISharedMessenger>>());

                // Two activity types and two fragment types are registered before the manager is
                // returned. Because the manager is a singleton, this runs once, and every consumer
                // receives a manager that already has them.
                appLockManager.RegisterActivityType(typeof(LoginActivity));
                appLockManager.RegisterActivityType(typeof(WebViewActivity));
                appLockManager.RegisterFragmentType(typeof(MultiCardHintFragment));
                appLockManager.RegisterFragmentType(typeof(ProfileFragment));

                return appLockManager;
            })
            .As<IAppLockService>()
            .SingleInstance();

        // A second registration of the same type for AppPathProvider; by Autofac's default the
        // later registration is the one resolved.
        containerBuilder.RegisterType<AndroidAppPathProvider>().As<AppPathProvider>();
        containerBuilder.RegisterType<AndroidFileService>().As<FileService>();
        containerBuilder.RegisterType<HashConstants>().As<IHashConstants>();
        containerBuilder.RegisterType<MediaImageService>().As<IImageFileCache>();
        containerBuilder.RegisterType<DigitalCardViewModel2>();
        containerBuilder.RegisterType<AuthFlowBrowser>().As<IBrowser>().As<IAuthFlowBrowser>().SingleInstance();
        // One singleton fills both the PolicyService and CacheSettings roles.
        containerBuilder.RegisterType<AccessVerificationPresenter>().As<PolicyService>().As<CacheSettings>().SingleInstance();
        containerBuilder.RegisterType<AndroidExtrasCatalogService>().As<ExtrasCatalogService>().SingleInstance();
        containerBuilder.RegisterType<ConsentPromptService>().As<IEPharmaPresenter>();
        containerBuilder.RegisterType<AuthenticationCoordinator>().As<IAuthenticatedAppLauncher>().SingleInstance();
        containerBuilder.RegisterType<PlatformChatSdk>().As<IChatService>().SingleInstance();
    }

    private static void RegisterModules(ContainerBuilder container)
    {
        // Module registrations run in the order they are added, before the handlers and services
        // registered after this method.
        container.RegisterModule<ServicesModule2>();
        container.RegisterModule<StorageModule>();
    }

    private static void RegisterHandlers(ContainerBuilder containerBuilder, Android.App.Application application)
    {
        // Builds the Option1 pipeline. A request passes through ClientVersionHandler, then
        // CorrelationHandler, then the pinned handler from CreatePinnedHandler. Because the
        // registration is not a singleton, every resolve builds a new chain.
        containerBuilder
            .Register(context =>
            {
                var pinnedHandler = CreatePinnedHandler(context);
                // Resolving an array yields every registered IHttpPolicyFactory, or an empty array
                // when there are none.
                var correlationHandler = new CorrelationHandler(context.Resolve<IHttpPolicyFactory[]>(), pinnedHandler);

                return new ClientVersionHandler(context.Resolve<Lazy<IDeviceCapabilities>>(), correlationHandler);
            })
            .Keyed<HttpMessageHandler>(RetryStrategy.Option1);

        // Builds the Option2 pipeline from the inside out. Reading outward, the order is pinned,
        // base URL rewrite, correlation, version header, client version, auth token, token
        // refresh, and session retry. A request therefore enters at SessionRetryHandler and
        // reaches the pinned handler last.
        containerBuilder
            .Register(context =>
            {
                var pinnedHandler = CreatePinnedHandler(context);
                // This is the only pipeline whose chain includes BaseUrlRewriteHandler. It sits
                // directly above the pinned handler, beneath the correlation layer.
                var baseUrlHandler = new BaseUrlRewriteHandler(
                    context.Resolve<Lazy<IRemoteConfiguration>>(),
                    context.Resolve<Lazy<ISharedMessenger>>(),
                    pinnedHandler);
                var versionHeaderHandler = new VersionHeaderHandler(
                    new CorrelationHandler(context.Resolve<IHttpPolicyFactory[]>(), baseUrlHandler));
                var clientVersionHandler = new ClientVersionHandler(
                    context.Resolve<Lazy<IDeviceCapabilities>>(),
                    versionHeaderHandler);
                // AuthTokenHandler wraps the client version layer, so every handler beneath it
                // sees the request after the token step.
                var authTokenHandler = new AuthTokenHandler(
                    context.Resolve<Lazy<IAuthenticationService2>>(),
                    clientVersionHandler);
                var tokenRefreshHandler = new TokenRefreshHandler2(
                    context.Resolve<Lazy<ISecureKeyStore>>(),
                    context.Resolve<Lazy<IRemoteConfiguration>>(),
                    context.Resolve<Lazy<ILogoutService>>(),
                    context.Resolve<Lazy<ILoggingService>>(),
                    context.Resolve<Lazy<IAuthenticationService2>>(),
                    context.Resolve<Lazy<ISharedMessenger>>(),
                    authTokenHandler);

                return new SessionRetryHandler(context.Resolve<Lazy<ILogoutService>>(), tokenRefreshHandler);
            })
            .Keyed<HttpMessageHandler>(RetryStrategy.Option2);

        // Option3 is the shortest chain: CorrelationHandler directly over the pinned handler.
        containerBuilder
            .Register(context =>
            {
                var pinnedHandler = CreatePinnedHandler(context);

                return new CorrelationHandler(context.Resolve<IHttpPolicyFactory[]>(), pinnedHandler);
            })
            .Keyed<HttpMessageHandler>(RetryStrategy.Option3);

        // One singleton is reachable both through IUpdateChecker and as the concrete
        // AppUpdateChecker.
        containerBuilder
            .RegisterType<AppUpdateChecker>()
            .As<IUpdateChecker>()
            .As<AppUpdateChecker>()
            .SingleInstance();

        // Registered as both IStartupTask and IStartable on one singleton, so the instance Autofac
        // starts at build time is the same one returned as a startup task.
        containerBuilder
            .Register(context => new ConnectivityMonitor(application, context.Resolve<Lazy<ISharedMessenger>>()))
            .As<IStartupTask>()
            .As<IStartable>()
            .SingleInstance();
    }

    /// <summary>
    /// Each call creates a new PassThroughHandler and PinnedMessageHandler pair, so pipelines never
    /// share inner handler instances. The pinning key provider and messenger are lazy.
    /// </summary>
    private static PassThroughHandler CreatePinnedHandler(IComponentContext context)
    {
        return new PassThroughHandler(
            new PinnedMessageHandler(
                context.Resolve<Lazy<PinningKeyProviderBase>>(),
                context.Resolve<Lazy<ISharedMessenger>>()));
    }

    /// <summary>
    /// Both factories here fill a registry with fixed data inside the lambda, so consumers always
    /// receive a fully configured object.
    /// </summary>
    private static void RegisterFactories(ContainerBuilder containerBuilder)
    {
        containerBuilder
            .Register(context =>
            {
                var appLockService = new Lazy<IAppLockService>(context.Resolve<IAppLockService>());
                var loggingService = new Lazy<ILoggingService>(context.Resolve<ILoggingService>());
                // The app lock and logging services are resolved while the navigation service is
                // being constructed.
                var navigationService = new AndroidNavigationService(appLockService, loggingService);

                // The navigation service is not a singleton. Every resolve builds a new one and
                // registers all routes again, looking up each key's resource string each time. For
                // example, the entry (17763, LoginActivity) registers the string for 17763 against
                // LoginActivity.
                foreach (var (key, activityType) in NavigationRoutes)
                {
                    navigationService.RegisterRoute(ResourceStrings.GetString(key), activityType);
                }

                return navigationService;
            })
            .As<IParameterExtractor>()
            .As<INavigationService>()
            .As<NavigationService>();

        containerBuilder
            .Register(context =>
            {
                // This factory is a singleton, so the step registrations below run once, and that
                // one instance serves both ClaimFlowContext and ClaimFlowService.
                var factory = new ClaimFlowService(
                    context.Resolve<Lazy<IExtendedDialogService>>(),
                    context.Resolve<Lazy<IAnalyticsTracker>>(),
                    context.Resolve<Lazy<ISavedClaimStore>>(),
                    context.Resolve<Lazy<IMainThreadDispatcher>>());

                // Each ClaimStep is paired with the fragment or dialog type that shows it. The
                // nineteen registrations that follow complete the mapping before the factory is
                // returned.
                factory.Register(ClaimStep.OshcConfirmContactDetails, typeof(AddressEditFragment2));
                factory.Register(ClaimStep.OshcSelectProvider, typeof(HintBottomSheetFragment));
                factory.Register(ClaimStep.InpatientQuestion, typeof(InpatientQuestionFragment));
                factory.Register(ClaimStep.AccidentThirdPartyQuestion, typeof(AccidentClaimFragment));
                factory.Register(ClaimStep.PaymentDetails, typeof(BankAccountFragment));
                factory.Register(ClaimStep.AttachmentsStep, typeof(AttachmentsFragment));
                factory.Register(ClaimStep.ClaimReviewStep, typeof(ClaimDetailFragment));
                factory.Register(ClaimStep.OshcAccidentInpatientQuestions, typeof(AccidentInpatientQuestionsFragment));
                factory.Register(ClaimStep.GenericTermsAndConditions, typeof(GenericTermsFragment));
                factory.Register(ClaimStep.OshcTermsAndConditions, typeof(TermsAgreementFragment));
                factory.Register(ClaimStep.ClaimQuestions, typeof(QuestionsFragment));
                factory.Register(ClaimStep.DomesticSelectProvider, typeof(ProviderSearchFragment2));
                factory.Register(ClaimStep.PharmacyTreatmentItems, typeof(AddEditTreatmentDialog));
                factory.Register(ClaimStep.TreatmentItems, typeof(AddEditTreatmentDetailsFragment));
                factory.Register(ClaimStep.DentalTreatmentItems, typeof(AddEditTreatmentFragment));
                factory.Register(ClaimStep.MedicalTreatmentItems, typeof(TreatmentDetailsFragment));
                factory.Register(ClaimStep.OrthodonticClaimQuestions, typeof(FinalClaimFragment));
                factory.Register(ClaimStep.PharmacySelectProvider, typeof(PreviousProvidersFragment));
                factory.Register(ClaimStep.MedicalSelectReferringProvider, typeof(HintFragment2));

                return factory;
            })
            .As<ClaimFlowContext>()
            .As<ClaimFlowService>()
            .SingleInstance();
    }

    private static void RegisterInstances(ContainerBuilder builder, Android.App.Application application)
    {
        // RegisterInstance uses this one object, created here during Build, for every resolve of
        // IDiComponentRoot.
        builder
            .RegisterInstance(new ApplicationAndroidContext(application))
            .As<IDiComponentRoot>();
        // The three keystores are singletons, so all consumers share the same stored key state for
        // the container's lifetime.
        builder
            .RegisterType<AppLifetimeKeystore>()
            .As<IAppLifetimeKeystore>()
            .SingleInstance();
        builder
            .RegisterType<SecureKeyStore>()
            .As<ISecureKeyStore>()
            .SingleInstance();
        builder
            .RegisterType<AppLifetimeSharedKeystore>()
            .As<IAppLifetimeSharedKeystore>()
            .SingleInstance();
        // A registration source supplies registrations on demand for services that no explicit
        // registration covers.
        builder
            .RegisterSource(new ComponentRegistrationSource());
        // LoggingService is per dependency, so each resolve creates a new logger instance.
        builder
            .RegisterType<LoggingService>()
            .As<ILoggingService>();
        builder
            .RegisterType<InsecureKeyStore>()
            .As<IInsecureKeyStore>()
            .SingleInstance();
    }

    /// <summary>
    /// The navigation route keys and the activities they open.
    /// </summary>
    private static readonly (int Key, Type ActivityType)[] NavigationRoutes =
    {
        (17605, typeof(HostActivity)),
        (17652, typeof(HostActivity)),
        (17724, typeof(HostActivity)),
        (17763, typeof(LoginActivity)),
        (17764, typeof(HostActivity)),
        (17889, typeof(ClaimSuccessActivity)),
        (18017, typeof(ClaimPendingActivity)),
        (18041, typeof(ClaimRejectedActivity)),
        (18065, typeof(ClaimNumberActivity)),
        (18164, typeof(ClaimSummaryActivity)),
        (18197, typeof(ReceiptsActivity)),
        (18217, typeof(ReceiptAttachmentsActivity)),
        (18243, typeof(HostActivity)),
        (18266, typeof(HostActivity)),
        (18390, typeof(HostActivity)),
        (18419, typeof(HostActivity)),
        (16386, typeof(HostActivity)),
        (16430, typeof(LicencesActivity)),
        (16439, typeof(HostActivity)),
        (16450, typeof(HostActivity)),
        (16506, typeof(HostActivity)),
        (16537, typeof(HostActivity)),
        (16554, typeof(HostActivity)),
        (16556, typeof(ClaimActivity)),
        (16661, typeof(HostActivity)),
        (16680, typeof(HostActivity)),
        (16696, typeof(HostActivity)),
        (16728, typeof(HostActivity)),
        (16752, typeof(HostActivity)),
        (16776, typeof(HostActivity)),
        (16825, typeof(HostActivity)),
        (17036, typeof(HostActivity)),
        (17099, typeof(ClaimStepActivity)),
        (17158, typeof(HostActivity)),
        (17181, typeof(HostActivity)),
        (19470, typeof(HostActivity)),
        (19495, typeof(HostActivity)),
        (19501, typeof(SecondaryHostActivity)),
        (19513, typeof(SecondaryHostActivity)),
        (19532, typeof(HostActivity)),
        (19693, typeof(HostActivity)),
        (19721, typeof(HostActivity)),
        (19748, typeof(HostActivity)),
        (19769, typeof(HostActivity)),
        (19800, typeof(HostActivity)),
        (19843, typeof(HostActivity)),
        (19858, typeof(HostActivity)),
        (19875, typeof(HostActivity)),
        (19969, typeof(HostActivity)),
        (19995, typeof(HostActivity)),
        (20037, typeof(HostActivity)),
        (20086, typeof(HostActivity)),
        (20101, typeof(HostActivity)),
        (20116, typeof(HostActivity)),
        (20134, typeof(HostActivity)),
        (20311, typeof(HostActivity)),
        (20323, typeof(HostActivity)),
        (20329, typeof(HostActivity)),
        (20405, typeof(HostActivity)),
    };

    /// <summary>
    /// The claims queue file.
    /// </summary>
    private const string QueueFile = "_claimsQueueFile.dat";

    /// <summary>
    /// The refresh queue file.
    /// </summary>
    private const string RefreshTokenQueueFile = "_refreshqueuefile.dat";

    /// <summary>
    /// The internal container.
    /// </summary>
    private static IContainer InternalContainer;
}
