/*
 * Builds the app's Autofac container and keeps it in a static field so the rest of the app can
 * reach it. BuildContainer applies two modules, then adds HTTP handler chains, Android platform
 * services and navigation, and builds the container once. Factory methods wire the more complex
 * services by hand, passing most dependencies as Lazy so they are resolved only on first use.
 * Callers must run BuildContainer before reading Container, because that getter only returns the
 * stored field after running the app's initialisation hook.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.OS;
using Android.Views;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using CommunityToolkit.Mvvm.Messaging;
using IdentityModel.OidcClient.Browser;

namespace App.Claims
{
    public static class ContainerBootstrap
    {
        private const string ClaimsQueueFileName = "_claimsQueueFile.dat";
        private const string RefreshQueueFileName = "_refreshqueuefile.dat";

        /// <summary>
        /// Set only by BuildContainer, and read by the Container getter, which shares it with
        /// AppModule.
        /// </summary>
        private static IContainer container;

        /// <summary>
        /// The getter first calls ProviderFinderApplication.EnsureInitialised, then copies the
        /// field into AppModule.Container, so AppModule sees the same instance on every read. If
        /// BuildContainer has not yet stored a container, it returns the field's current value,
        /// which may be null.
        /// </summary>
        public static IContainer Container
        {
            get
            {
                ProviderFinderApplication.EnsureInitialised();
                AppModule.Container = container;
                return container;
            }
        }

        /// <summary>
        /// Modules are registered first and the later registrations follow. In Autofac, when two
        /// registrations expose the same service, a single Resolve returns the one registered last.
        /// </summary>
        public static IContainer BuildContainer(Application application)
        {
            var builder = new ContainerBuilder();
            RegisterModules(builder);
            RegisterHttpHandlers(builder, application);
            RegisterPlatformServices(builder, application);
            RegisterNavigation(builder);
            // UrlClickHandler has no lifetime set, so each resolve creates a new instance.
            // OnActivated runs AppModule.RegisterUrlHandlers on every one of those new instances.
            builder.RegisterType<UrlClickHandler>().As<IUrlClickRouter>()
                .OnActivated(args => AppModule.RegisterUrlHandlers(args.Instance));
            builder.RegisterType<NativeDateFormatter>().As<IDateFormatter>();
            // Building the container also starts every SingleInstance component registered as
            // IStartable, such as DigitalCardService, BubblePresenter and ConnectivityMessenger.
            container = builder.Build();
            return container;
        }

        /// <summary>
        /// Registrations without SingleInstance use Autofac's default lifetime and give a new
        /// instance on each resolve. Registrations that chain several As calls expose one component
        /// under each of those services, and with SingleInstance they all share one object.
        /// </summary>
        private static void RegisterPlatformServices(ContainerBuilder builder, Application application)
        {
            // The two encrypted stores come from factory methods because each needs its own file
            // name taken from StringTable3.
            builder.Register(c => CreateQueuedClaimStore(c)).As<IItemStore<ClaimQueue.QueuedClaim>>();
            builder.Register(c => CreateClaimStore(c)).As<IItemStore<TypeReference>>();

            builder.RegisterType<UpdatePreservation>().As<ISessionStarter>().SingleInstance();
            builder.RegisterType<PreferenceStore>().As<IEventPublisher>().SingleInstance();
            builder.RegisterType<AndroidDeviceService>().As<IDeviceService>().As<IConnectivity>();
            builder.RegisterType<AndroidDialogService>().As<IDialogService>().As<IUserFeedbackService>().SingleInstance();
            builder.RegisterType<StoragePaths>().As<IAppPaths>();
            builder.RegisterType<AndroidPdfService>().As<IPdfViewer>();
            builder.RegisterType<ImageProcessor>().As<IImageProcessor>();
            builder.RegisterType<AttachmentPicker>().As<IFilePicker>();
            builder.RegisterType<AttachmentSources>().As<IFileSourceProvider>();
            builder.RegisterType<ExtrasDescriptionProvider>().As<IExtrasDescriptionProvider>();
            builder.RegisterType<MapNavigationService>().As<IMapNavigator>();
            builder.RegisterType<AlarmUploadQueue>().As<IUploadQueue>();
            builder.RegisterType<NotificationPublisher>().As<INotificationService>();
            builder.RegisterType<LocationService>().As<ILocationService2>().SingleInstance();
            builder.RegisterType<LicenceProvider>().As<ITermsProvider>().SingleInstance();
            builder.RegisterType<IconLoader>().As<IIconLoader>().SingleInstance();
            builder.RegisterType<BackgroundRefreshScheduler>().As<IJobQueueProcessor>();
            builder.RegisterType<AppStoreRatingService>().As<ClaimStatusService>().SingleInstance();
            // As an IStartable singleton, DigitalCardService is created and started when the
            // container is built, not when it is first requested.
            builder.RegisterType<DigitalCardService>().As<IDigitalCardService>().As<IStartable>().SingleInstance();
            builder.RegisterType<FilePreviewer>().As<IPreviewService>();
            builder.RegisterType<LivePersonMessagingService>().As<IMessagingService>();
            // BubblePresenter is registered only as IStartable, so the container creates and
            // starts it at build time and nothing resolves it by another service.
            builder.RegisterType<BubblePresenter>().As<IStartable>().SingleInstance();
            // The factory result is a singleton, so IAnalyticsService and IAnalyticsTracker both
            // resolve to the same TealiumPlatformService.
            builder.Register(c => CreateAnalyticsService(c)).As<IAnalyticsService>().As<IAnalyticsTracker>().SingleInstance();

            // The lambda captures the Application passed to BuildContainer, so the lock manager
            // gets the same Application object given at build time.
            builder.Register(c => CreateAppLockManager(application, c)).As<IAppLockService>().SingleInstance();
            builder.RegisterType<StoragePaths>().As<IAppPaths>();
            builder.RegisterType<LocalFileService>().As<IFileSystem>();
            builder.RegisterType<StackTraceProvider>().As<IStackTraceProvider>();
            builder.RegisterType<ImageGallery>().As<IImageCache>();
            builder.RegisterType<DigitalCardViewModel>();
            // One OidcBrowser singleton serves both IBrowser and IAuthFlowBrowser.
            builder.RegisterType<OidcBrowser>().As<IBrowser>().As<IAuthFlowBrowser>().SingleInstance();
            builder.RegisterType<AccessVerificationFlow>().As<IPolicyService>().As<ICurrentUserProvider>().SingleInstance();
            builder.RegisterType<ObvetraSurveyService>().As<IObvetraSurvey>().SingleInstance();
        }

        private static void RegisterNavigation(ContainerBuilder builder)
        {
            // There is no SingleInstance here, so each resolve of IParameterStore,
            // IBackstackNavigationService or INavigationService runs CreateNavigator again and
            // returns a separate StepNavigator with its own full route table.
            builder.Register(c => CreateNavigator(c))
                .As<IParameterStore>()
                .As<IBackstackNavigationService>()
                .As<INavigationService>();
            // As a singleton exposed under both IClaimFlowService and ClaimFlowController,
            // resolving either one gives the same controller with the same registered steps.
            builder.Register(c => CreateClaimFlowController(c))
                .As<IClaimFlowService>()
                .As<ClaimFlowController>()
                .SingleInstance();
        }

        /// <summary>
        /// Registers three HttpMessageHandler pipelines keyed by RetryOutcome values, so consumers
        /// pick one with ResolveKeyed. None is a singleton, so each keyed resolve builds a fresh
        /// chain.
        /// </summary>
        private static void RegisterHttpHandlers(ContainerBuilder builder, Application application)
        {
            // The Succeeded key gets ClientVersionHandler, then ResilientHandler, then the pinned
            // forwarding handler.
            builder.Register(c => CreateHttpHandler(c)).Keyed<HttpMessageHandler>(RetryOutcome.Succeeded);
            // The Failed key gets the longest chain, with session refresh and token refresh on the
            // outside and base-URL redirect next to the pinned forwarding handler.
            builder.Register(c => CreateHttpHandlerChain(c)).Keyed<HttpMessageHandler>(RetryOutcome.Failed);
            // The Cancelled key gets only retries over the pinned forwarding handler, with no
            // version or token handling.
            builder.Register(c => CreateResilientHandler(c)).Keyed<HttpMessageHandler>(RetryOutcome.Cancelled);

            builder.RegisterType<InAppUpdateManager>().As<IUpdateChecker>().As<InAppUpdateManager>().SingleInstance();
            // This uses a lambda because ConnectivityMessenger needs the Application instance. As
            // an IStartable singleton it is created at build time, and the Lazy wrapper defers
            // resolving IMessenger until the messenger is actually used.
            builder.Register(c => new ConnectivityMessenger(application, c.Resolve<Lazy<IMessenger>>()))
                .As<IStartupTask>()
                .As<IStartable>()
                .SingleInstance();
        }

        /// <summary>
        /// AppModule and ServiceRegistrationModule are applied before the registrations in this
        /// class, so any service also registered here overrides the module's version for single
        /// resolves.
        /// </summary>
        private static void RegisterModules(ContainerBuilder builder)
        {
            builder.RegisterModule<AppModule>();
            builder.RegisterModule<ServiceRegistrationModule>();
        }

        /// <summary>
        /// Wraps the logger and cipher in Lazy, so the store can be built before those services are
        /// resolved.
        /// </summary>
        private static EncryptedFileStore<ClaimQueue.QueuedClaim> CreateQueuedClaimStore(IComponentContext context)
        {
            return new EncryptedFileStore<ClaimQueue.QueuedClaim>(
                StringTable3.Get(8642),
                context.Resolve<Lazy<IExceptionLogger>>(),
                context.Resolve<Lazy<ICipherService>>());
        }

        private static EncryptedFileStore<TypeReference> CreateClaimStore(IComponentContext context)
        {
            return new EncryptedFileStore<TypeReference>(
                StringTable3.Get(8589),
                context.Resolve<Lazy<IExceptionLogger>>(),
                context.Resolve<Lazy<ICipherService>>());
        }

        /// <summary>
        /// Each dependency is passed as Lazy, so building this singleton does not resolve storage,
        /// membership or the fallback store factory up front.
        /// </summary>
        private static TealiumPlatformService CreateAnalyticsService(IComponentContext context)
        {
            return new TealiumPlatformService(
                context.Resolve<Lazy<IExceptionLogger>>(),
                context.Resolve<Lazy<FallbackStoreFactory>>(),
                context.Resolve<Lazy<IStorageService>>(),
                context.Resolve<Lazy<IMembershipSession>>());
        }

        /// <summary>
        /// Builds the lock manager, then registers activity and fragment types that it treats as
        /// ignored.
        /// </summary>
        private static AppLockManager CreateAppLockManager(Application application, IComponentContext context)
        {
            var appLockManager = new AppLockManager(
                application,
                context.Resolve<Lazy<IStorageService>>(),
                context.Resolve<Lazy<IConfigurationService>>(),
                context.Resolve<Lazy<IMessenger>>());
            // These calls run before the factory returns, so the singleton already has its full
            // ignore list when any consumer first receives it.
            appLockManager.RegisterIgnoredActivity(typeof(ActivityHost));
            appLockManager.RegisterIgnoredActivity(typeof(BrowserActivity));
            appLockManager.RegisterIgnoredFragment(typeof(NfcCardFragment));
            appLockManager.RegisterIgnoredFragment(typeof(SetupFragment));
            return appLockManager;
        }

        /// <summary>
        /// Builds a StepNavigator and fills its table that maps route keys to activity types. The
        /// keys are strings read from StringTable3, and most routes lead to MainActivity.
        /// </summary>
        private static StepNavigator CreateNavigator(IComponentContext context)
        {
            // Unlike the other factories, this one resolves the lock service and logger right away
            // and wraps the ready instances in Lazy, so both must be resolvable whenever a
            // navigator is created.
            var appLockService = new Lazy<IAppLockService>(context.Resolve<IAppLockService>());
            var exceptionLogger = new Lazy<IExceptionLogger>(context.Resolve<IExceptionLogger>());
            var navigator = new StepNavigator(appLockService, exceptionLogger);
            // Each RegisterRoute call maps one key to an activity type. Several keys may share the
            // same activity, as MainActivity does for most routes.
            navigator.RegisterRoute(StringTable3.Get(8599), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(8551), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(8561), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(8534), typeof(ActivityHost));
            navigator.RegisterRoute(StringTable3.Get(8489), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(8492), typeof(ClaimSuccessActivity));
            navigator.RegisterRoute(StringTable3.Get(8497), typeof(ClaimErrorActivity));
            navigator.RegisterRoute(StringTable3.Get(8448), typeof(ClaimRejectedActivity));
            navigator.RegisterRoute(StringTable3.Get(8424), typeof(ClaimNumberActivity));
            navigator.RegisterRoute(StringTable3.Get(8433), typeof(ClaimSummaryActivity));
            navigator.RegisterRoute(StringTable3.Get(8389), typeof(ReceiptsActivity));
            navigator.RegisterRoute(StringTable3.Get(8361), typeof(ReceiptAttachmentsActivity));
            navigator.RegisterRoute(StringTable3.Get(8371), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(8351), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(8342), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9707), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9701), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9716), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9669), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9514), typeof(LicencesActivity));
            navigator.RegisterRoute(StringTable3.Get(9505), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9534), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9479), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9315), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9342), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9328), typeof(ContactsActivity));
            navigator.RegisterRoute(StringTable3.Get(9292), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9297), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10110), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10051), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10074), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10024), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9902), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9919), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(9848), typeof(MainActivity2));
            navigator.RegisterRoute(StringTable3.Get(9821), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10598), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10561), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10536), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10534), typeof(WebContentActivity));
            navigator.RegisterRoute(StringTable3.Get(10508), typeof(WebContentActivity));
            navigator.RegisterRoute(StringTable3.Get(10513), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10466), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10483), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10456), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10403), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10380), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10346), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10363), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10314), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10330), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10282), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10290), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10253), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10258), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(11235), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(11261), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(11218), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(11089), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(11055), typeof(MainActivity));
            navigator.RegisterRoute(StringTable3.Get(10994), typeof(MainActivity));
            return navigator;
        }

        /// <summary>
        /// Builds the claim flow controller with lazily resolved feedback, analytics, saved-claim
        /// store and main-thread dispatcher. It then maps each ClaimStep value to the fragment type
        /// used for that step.
        /// </summary>
        private static ClaimFlowController CreateClaimFlowController(IComponentContext context)
        {
            var controller = new ClaimFlowController(
                context.Resolve<Lazy<IUserFeedbackService>>(),
                context.Resolve<Lazy<IAnalyticsService>>(),
                context.Resolve<Lazy<ISavedClaimStore>>(),
                context.Resolve<Lazy<IMainThreadDispatcher>>());
            // Each ClaimStep is paired with exactly one fragment type here, and some step and
            // fragment names do not match, so check the pairing before changing a step's screen.
            controller.RegisterStepType(ClaimStep.OshcConfirmContactDetails, typeof(ContactDetailsFragment2));
            controller.RegisterStepType(ClaimStep.OshcSelectProvider, typeof(CaptureHintFragment));
            controller.RegisterStepType(ClaimStep.InpatientQuestion, typeof(InpatientFragment));
            controller.RegisterStepType(ClaimStep.AccidentThirdPartyQuestion, typeof(ClaimAccidentFragment));
            controller.RegisterStepType(ClaimStep.PaymentDetails, typeof(AccountDetailsFragment));
            controller.RegisterStepType(ClaimStep.AttachmentsStep, typeof(AttachmentsFragment));
            controller.RegisterStepType(ClaimStep.ClaimReviewStep, typeof(ClaimDetailsFragment2));
            controller.RegisterStepType(ClaimStep.OshcAccidentInpatientQuestions, typeof(ClaimDetailsFragment));
            controller.RegisterStepType(ClaimStep.GenericTermsAndConditions, typeof(TermsFragment));
            controller.RegisterStepType(ClaimStep.OshcTermsAndConditions, typeof(TermsAndConditionsFragment));
            controller.RegisterStepType(ClaimStep.ClaimQuestions, typeof(QuestionListFragment));
            controller.RegisterStepType(ClaimStep.DomesticSelectProvider, typeof(ProviderSearchFragment2));
            controller.RegisterStepType(ClaimStep.PharmacyTreatmentItems, typeof(AddEditTreatmentFragment3));
            controller.RegisterStepType(ClaimStep.TreatmentItems, typeof(AddEditTreatmentFragment2));
            controller.RegisterStepType(ClaimStep.DentalTreatmentItems, typeof(AddEditTreatmentFragment));
            controller.RegisterStepType(ClaimStep.MedicalTreatmentItems, typeof(AddEditTreatmentOverlay));
            controller.RegisterStepType(ClaimStep.OrthodonticClaimQuestions, typeof(ClaimPaymentFragment));
            controller.RegisterStepType(ClaimStep.PharmacySelectProvider, typeof(ProviderListFragment));
            controller.RegisterStepType(ClaimStep.MedicalSelectReferringProvider, typeof(HintFragment));
            return controller;
        }

        /// <summary>
        /// Called once per chain, so each pipeline gets its own ForwardingHandler and
        /// CertificatePinningHandler instances rather than sharing one. The pinning handler sits
        /// innermost in every chain.
        /// </summary>
        private static ForwardingHandler CreatePinnedForwardingHandler(IComponentContext context)
        {
            return new ForwardingHandler(new CertificatePinningHandler(
                context.Resolve<Lazy<IPinningService>>(),
                context.Resolve<Lazy<IMessenger>>()));
        }

        /// <summary>
        /// Outer to inner, requests pass through ClientVersionHandler, then ResilientHandler, then
        /// the pinned forwarding handler. ResilientHandler receives every registered
        /// IRetryPolicyFactory as an array, and Autofac gives an empty array when none are
        /// registered.
        /// </summary>
        private static ClientVersionHandler CreateHttpHandler(IComponentContext context)
        {
            var forwardingHandler = CreatePinnedForwardingHandler(context);
            var resilientHandler = new ResilientHandler(context.Resolve<IRetryPolicyFactory[]>(), forwardingHandler);
            return new ClientVersionHandler(context.Resolve<Lazy<IDeviceService>>(), resilientHandler);
        }

        /// <summary>
        /// The chain is assembled from the inside out, each constructor taking the handler that
        /// comes after it. A request therefore goes SessionRefreshHandler, TokenRefreshHandler,
        /// ClientVersionHandler, VersionHeaderHandler, ResilientHandler, BaseUrlRedirectHandler,
        /// then the pinned forwarding handler.
        /// </summary>
        private static SessionRefreshHandler CreateHttpHandlerChain(IComponentContext context)
        {
            var forwardingHandler = CreatePinnedForwardingHandler(context);
            var redirectHandler = new BaseUrlRedirectHandler(
                context.Resolve<Lazy<IConfigurationService>>(),
                context.Resolve<Lazy<IMessenger>>(),
                forwardingHandler);
            var versionHeaderHandler = new VersionHeaderHandler(
                new ResilientHandler(context.Resolve<IRetryPolicyFactory[]>(), redirectHandler));
            var clientVersionHandler = new ClientVersionHandler(context.Resolve<Lazy<IDeviceService>>(), versionHeaderHandler);
            var tokenRefreshHandler = new TokenRefreshHandler(
                context.Resolve<Lazy<IStorageService>>(),
                context.Resolve<Lazy<IConfigurationService>>(),
                context.Resolve<Lazy<ISessionService>>(),
                context.Resolve<Lazy<IExceptionLogger>>(),
                context.Resolve<Lazy<IAuthService>>(),
                context.Resolve<Lazy<IMessenger>>(),
                clientVersionHandler);
            // SessionRefreshHandler is the outermost handler and is what the Failed key returns.
            // Its session service is resolved lazily, separately from the one TokenRefreshHandler
            // uses.
            return new SessionRefreshHandler(context.Resolve<Lazy<ISessionService>>(), tokenRefreshHandler);
        }

        /// <summary>
        /// Builds the minimal pipeline, made of retry policies over its own new pinned forwarding
        /// handler.
        /// </summary>
        private static ResilientHandler CreateResilientHandler(IComponentContext context)
        {
            var forwardingHandler = CreatePinnedForwardingHandler(context);
            return new ResilientHandler(context.Resolve<IRetryPolicyFactory[]>(), forwardingHandler);
        }
    }
}
