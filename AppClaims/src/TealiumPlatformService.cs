/*
 * Sets up a tracking SDK instance once and records a session identifier taken from outgoing
 * dispatches. PlatformInitAsync builds the config and attaches a dispatch validator whose
 * delegate, ShouldQueueDispatch, copies a value from each dispatch's data layer into sessionId,
 * which GetSessionId returns. Until the validator has seen a dispatch carrying that value,
 * GetSessionId returns null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Tealium;
using Tealium.Droid;

namespace App.Claims
{
    /// <summary>
    /// Platform specific service to send tracking events using Tealium SDK.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class TealiumPlatformService : TealiumTracker
    {
        /// <summary>
        /// Created once and reused, so that setting up a config again does not add a second
        /// validator instance.
        /// </summary>
        private DelegateDispatchValidator dispatchValidator;
        private const string ValidatorName = "DelegateValidator";
        private string sessionId;

        protected override ITealium Tealium { get; set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="exceptionLoggerLazy">The exception logger lazy.</param>
        /// <param name="fallbackStoreFactoryLazy">The fallback store factory lazy.</param>
        /// <param name="storageServiceLazy">The storage service lazy.</param>
        /// <param name="membershipSessionLazy">The membership session lazy.</param>
        public TealiumPlatformService(
            System.Lazy<IExceptionLogger> exceptionLoggerLazy,
            System.Lazy<FallbackStoreFactory> fallbackStoreFactoryLazy,
            System.Lazy<IStorageService> storageServiceLazy,
            System.Lazy<IMembershipSession> membershipSessionLazy)
            : base(exceptionLoggerLazy, fallbackStoreFactoryLazy, storageServiceLazy, membershipSessionLazy)
        {
        }

        /// <inheritdoc/>
        public override string GetSessionId()
        {
            // Null until ShouldQueueDispatch has recorded a value from a dispatch.
            return sessionId;
        }

        /// <inheritdoc/>
        protected override Task PlatformInitAsync()
        {
            // Guard so that initialisation happens once; later calls return without building
            // another instance.
            if (this.Tealium is not null)
            {
                return Task.CompletedTask;
            }

            var instanceManager = new TealiumInstanceManager(new TealiumInstanceFactoryDroid(ProviderFinderApplication.Current));

            var config = new TealiumConfig(
                StringTable3.Get(27949),
                StringTable3.Get(27967),
                global::Tealium.Environment.Prod,
                new List<Dispatchers>() { Dispatchers.Collect },
                new List<Collectors>
                {
                    Collectors.AppData, Collectors.Lifecycle, Collectors.Connectivity,
                });
            // The validator is attached to the config before the instance is created from it.
            this.AddDispatchValidator(config);
            config.LogLevel = LogLevel.Verbose;
            this.Tealium = instanceManager.CreateInstance(config);
            return Task.CompletedTask;
        }

        private void AddDispatchValidator(TealiumConfig config)
        {
            if (this.dispatchValidator is null)
            {
                this.dispatchValidator =
                    new DelegateDispatchValidator(StringTable3.Get(27869))
                    {
                        ShouldQueueDispatchDelegate = this.ShouldQueueDispatch,
                    };
            }

            // Skips registration if this same validator is already in the config's list,
            // preventing duplicates.
            if (config.DispatchValidators.Contains(this.dispatchValidator))
            {
                return;
            }

            config.DispatchValidators.Add(this.dispatchValidator);
        }

        private bool ShouldQueueDispatch(Dispatch dispatch)
        {
            var cookie = dispatch.DataLayer[StringTable3.Get(27782)];
            if (cookie is not null)
            {
                // Overwrites only when the value differs; for example, a stored "abc" and a cookie
                // of "abc" leave sessionId untouched.
                if (cookie.ToString() != this.sessionId)
                {
                    this.sessionId = cookie.ToString();
                }
            }

            // Always returns false, so dispatches are never asked to be queued; the validator only
            // observes them.
            return false;
        }
    }
}
