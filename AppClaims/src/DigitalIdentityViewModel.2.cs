/*
 * Runs the onboarding "continue" step. The continue command logs an analytics event and awaits
 * RegisterAsync on the logout service while IsAuthLoading is true. A semaphore lets only one such
 * call run at a time. FlaggedMessage instances arriving through the shared messenger also set
 * IsAuthLoading, so the loading state can change from outside this class. That subscription lasts
 * from construction until OnDeactivated.
 */
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// DigitalIdentityViewModel class.
    /// </summary>
    public sealed class DigitalIdentityViewModel : 
        DeactivatableBase
    {
        public const string FeatureKey = 
            "bluekey.onboarding.digitalIdentity";
        
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        
        private readonly Lazy<ILogoutService> logoutService;
        
        private readonly Lazy<ISharedMessenger> sharedMessenger;
        
        /// <summary>
        /// Initial count 1 allows one authentication at a time; a second continue tap waits until
        /// the first one releases.
        /// </summary>
        private readonly SemaphoreSlim authSemaphore = 
            new SemaphoreSlim(1);
        
        private bool isAuthLoading;
        
        private RelayCommand continueCommand;
        
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="DigitalIdentityViewModel"/> class.
        /// </summary>
        public DigitalIdentityViewModel(
			Lazy<IAnalyticsTracker> analyticsTracker,
			Lazy<ILogoutService> logoutService,
			Lazy<ISharedMessenger> sharedMessenger)
        {
            this.analyticsTracker = analyticsTracker;
            this.logoutService = logoutService;
            this.sharedMessenger = sharedMessenger;
            // This subscription is undone only in OnDeactivated.
            this.sharedMessenger.Value.Register<FlaggedMessage>(
                this,
                this.OnFlaggedMessage);
        }

        /// <summary>
        /// Gets a value indicating whether authentication is loading.
        /// </summary>
        public bool IsAuthLoading
        {
            get => this.isAuthLoading;
            // The setter is private, so only the authentication flow and incoming flagged messages
            // change this value.
            private set => this.SetProperty(
                ref this.isAuthLoading,
                value);
        }
        
        /// <summary>
        /// Gets the continue command.
        /// </summary>
        /// <value>The continue command.</value>
        public RelayCommand ContinueCommand =>
            this.continueCommand ??=
                new RelayCommand(this.OnContinue);
        
        /// <summary>
        /// Tracks that the page was dismissed.
        /// </summary>
        public void TrackPageDismissed()
        {
            this.analyticsTracker.Value.LogEvent(
                AnalyticsEvents.DigitalIdentityDismissed,
                null,
                false,
                false,
                null);
        }
        
        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Unregisters before base deactivation, so no flagged message updates IsAuthLoading
            // after this point.
            this.sharedMessenger.Value.Unregister
                <FlaggedMessage>(this);
            base.OnDeactivated();
        }
        
        /// <summary>
        /// Performs the registration.
        /// </summary>
        /// <returns>The registration task.</returns>
        private async Task PerformAuthenticationAsync()
        {
            // Waits with no timeout and no cancellation.
            await this.authSemaphore.WaitAsync();
            try
            {
                this.IsAuthLoading = true;
                this.analyticsTracker.Value.LogEvent(
                    AnalyticsEvents.DigitalIdentityContinue,
                    null,
                    false,
                    false,
                    null);
                await this.logoutService.Value.RegisterAsync();
            }
            finally
            {
                // Runs even if RegisterAsync throws, so the flag is reset and the semaphore
                // released. Without the release, every later continue would wait forever.
                this.IsAuthLoading = false;
                this.authSemaphore.Release();
            }
        }

        /// <summary>
        /// Handler for loading state messages.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="message">The loading state message.</param>
        private void OnFlaggedMessage(
            object sender,
            FlaggedMessage message)
        {
            // This can overwrite the flag while an authentication is running. The finally block
            // still sets it to false when that run ends.
            this.IsAuthLoading = message.IsEnabled;
        }
        
        /// <summary>
        /// Handler for user continuing.
        /// </summary>
        private async void OnContinue()
        {
            // The command's callback returns at this first await and does not wait for
            // authentication to finish.
            await this.PerformAuthenticationAsync();
        }
    }
}
