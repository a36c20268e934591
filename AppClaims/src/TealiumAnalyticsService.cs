namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Tealium;
    using Tealium.Droid;
    using Environment = Tealium.Environment;

    /// <summary>
    /// Tealium analytics service implementation for Android.
    /// </summary>
    internal sealed class TealiumAnalyticsService : TealiumServiceBase
    {
        /// <summary>
        /// Validator that uses the Tealium queue hook to capture the session ID.
        /// </summary>
        private DelegateDispatchValidator? dispatchValidator;

        /// <summary>
        /// Validator name.
        /// </summary>
        private const string ValidatorName = "DelegateValidator";

        /// <summary>
        /// The current session ID.
        /// </summary>
        private string? sessionId;

        /// <summary>
        /// The Tealium instance.
        /// </summary>
        private ITealium? tealium;

        /// <summary>
        /// Gets or sets the Tealium instance.
        /// </summary>
        /// <value>
        /// The Tealium instance.
        /// </value>
        protected override ITealium? Tealium
        {
            get
            {
                return this.tealium;
            }

            set
            {
                this.tealium = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TealiumAnalyticsService"/> class.
        /// </summary>
        /// <param name="loggingService">The logging service.</param>
        /// <param name="appLifetimeSharedKeystore">The application lifetime shared storage.</param>
        /// <param name="secureKeyStore">The secure key store.</param>
        /// <param name="membershipService">The membership service.</param>
        public TealiumAnalyticsService(
            Lazy<ILoggingService?> loggingService,
            Lazy<Bravavel.Mobile.Framework.Shared.Storage.Interfaces.IAppLifetimeSharedKeystore?> appLifetimeSharedKeystore,
            Lazy<ISecureKeyStore?> secureKeyStore,
            System.Lazy<MembershipService?> membershipService)
            : base(loggingService, appLifetimeSharedKeystore, secureKeyStore, membershipService)
        {
        }

        /// <summary>
        /// Gets the session ID.
        /// </summary>
        /// <returns>
        /// A session ID string.
        /// </returns>
        public override string? GetSessionId()
        {
            return this.sessionId;
        }

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <returns> A <see cref="Task"/>.</returns>
        protected override Task PlatformInitAsync()
        {
            // Initialisation runs at most once per service; a second call returns without creating
            // another instance or adding another validator.
            if (this.Tealium != null)
            {
                return Task.CompletedTask;
            }

            var instanceManager = new TealiumInstanceManager(new TealiumInstanceFactoryDroid(MainApplication.CurrentApplication));

            // Only the Collect dispatcher is set up, and collection is limited to app data, device
            // data and lifecycle data.
            var config = new global::Tealium.TealiumConfig(ResourceStrings.GetString(3353), ResourceStrings.GetString(3378), Environment.Prod, new System.Collections.Generic.List<Dispatchers> { Dispatchers.Collect }, new System.Collections.Generic.List<Collectors> { Collectors.AppData, Collectors.DeviceData, Collectors.Lifecycle });
            // The validator must be on the config before CreateInstance, because the instance is
            // built from this config.
            this.AddDispatchValidator(config);
            // Library logging is turned off, so dispatch activity will not appear in the log
            // output.
            config.LogLevel = global::Tealium.LogLevel.Silent;
            this.Tealium = instanceManager.CreateInstance(config);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds the session capturing dispatch validator to the configuration.
        /// </summary>
        /// <param name="config">The Tealium configuration.</param>
        private void AddDispatchValidator(TealiumConfig config)
        {
            // One validator is kept per service, so repeated setup reuses the same delegate and
            // does not wrap it twice.
            this.dispatchValidator ??= new DelegateDispatchValidator(ResourceStrings.GetString(3686))
            {
                ShouldQueueDispatchDelegate = this.ShouldQueueDispatch,
            };

            // The Contains check keeps a config that is set up again from holding the same
            // validator twice.
            if (!config.DispatchValidators.Contains(this.dispatchValidator))
            {
                config.DispatchValidators.Add(this.dispatchValidator);
            }
        }

        /// <summary>
        /// Captures the session ID from a dispatch.
        /// </summary>
        /// <param name="dispatch">The dispatch.</param>
        /// <returns> A bool.</returns>
        private bool ShouldQueueDispatch(Dispatch dispatch)
        {
            // A dispatch without the session key yields null here, and the stored session id is
            // then left unchanged.
            var sessionValue = dispatch.DataLayer[ResourceStrings.GetString(3700)];
            // The stored id is replaced only when a new non-null value differs from it, so the
            // last seen session is kept between events.
            if (sessionValue != null && sessionValue.ToString() != this.sessionId)
            {
                this.sessionId = sessionValue.ToString();
            }

            // Returning false means the event is never held in the queue; this validator only
            // reads the session id and does not delay sending.
            return false; // return false to stop the event being added to the queue
        }
    }
}
