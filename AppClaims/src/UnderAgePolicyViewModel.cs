using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Represents the Login - Under age policy view model.
    /// </summary>
    public sealed class UnderAgePolicyViewModel : ViewModelBase
    {
        /// <summary>
        /// The log tag.
        /// </summary>
        public const string UnderAgePolicyKey = "policy.underage";
#pragma warning disable SA1401 // Fields should be private
#pragma warning disable SA1311 // Static readonly fields should begin with upper-case letter

        /// <summary>
        /// The lock handling the ordering of events sent to analytics
        /// </summary>
        private static readonly AsyncLock analyticsLock = new AsyncLock();
#pragma warning restore SA1311 // Static readonly fields should begin with upper-case letter
#pragma warning restore SA1401 // Fields should be private

        /// <summary>
        /// The mutex
        /// </summary>
        private readonly SemaphoreSlim initializationMutex = new SemaphoreSlim(1);

        /// <summary>
        /// The navigation service.
        /// </summary>
        private readonly Lazy<IBackstackNavigationService> navigationService;

        /// <summary>
        /// The pns manager.
        /// </summary>
        private readonly Lazy<IPushNotificationRegistration> pushNotificationRegistration;

        // <summary>
        // The message dialog.
        // </summary>
        private readonly Lazy<IUserFeedbackService> userFeedbackService;

        /// <summary>
        /// The pending messages service
        /// </summary>
        private readonly Lazy<IMessagingService> messagingService;

        /// <summary>
        /// The uri navigation service.
        /// </summary>
        private readonly Lazy<IDeviceService> deviceService;

        // <summary>
        // The configuration service.
        // </summary>
        private readonly Lazy<IConfigurationService> configurationService;

        /// <summary>
        /// The session service.
        /// </summary>
        private readonly Lazy<ISessionService> sessionService;

        /// <summary>
        /// The private all linked policy service.
        /// </summary>
        private readonly Lazy<IPolicyService> policyService;

        /// <summary>
        /// The analytics service
        /// </summary>
        private readonly Lazy<IAnalyticsService> analyticsService;

        /// <summary>
        /// The contact command.
        /// </summary>
        private RelayCommand contactCommand;

        /// <summary>
        /// The view policies command.
        /// </summary>
        private RelayCommand viewPoliciesCommand;

        /// <summary>
        /// The close command.
        /// </summary>
        private RelayCommand<bool> closeCommand;

        /// <summary>
        /// The underage terms and conditions command.
        /// </summary>
        private RelayCommand termsAndConditionsCommand;

        /// <summary>
        /// The uri.
        /// </summary>
        private Uri termsAndConditionsUri;

        /// <summary>
        /// The have multiple policies
        /// </summary>
        private bool haveMultiplePolicies;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnderAgePolicyViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="pushNotificationRegistration">The PNS notification service.</param>
        /// <param name="userFeedbackService">the message dialog service.</param>
        /// <param name="messagingService">The pending messages service.</param>
        /// <param name="deviceService">UriNavigation service</param>
        /// <param name="configurationService">The configuration service.</param>
        /// <param name="policyService">The get all policy service.</param>
        /// <param name="sessionService">The session service.</param>
        /// <param name="analyticsService">The analytics service.</param>
        public UnderAgePolicyViewModel(
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IPushNotificationRegistration> pushNotificationRegistration,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IMessagingService> messagingService,
            Lazy<IDeviceService> deviceService,
            Lazy<IConfigurationService> configurationService,
            Lazy<IPolicyService> policyService,
            Lazy<ISessionService> sessionService,
            Lazy<IAnalyticsService> analyticsService)
        {
            this.navigationService = navigationService;
            this.pushNotificationRegistration = pushNotificationRegistration;
            this.userFeedbackService = userFeedbackService;
            this.messagingService = messagingService;
            this.deviceService = deviceService;
            this.configurationService = configurationService;
            this.policyService = policyService;
            this.sessionService = sessionService;
            this.analyticsService = analyticsService;
            // Initialization runs on the thread pool and is not awaited, so the constructor
            // returns at once. Commands that need its results wait on initializationMutex instead
            // of on this task.
            _ = Task.Run(this.InitializeAsync).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title => AppResources.BlueKeyUnderAgeTitle;

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message => AppResources.BlueKeyUnderAgeMessage;

        /// <summary>
        /// Gets the clickable text.
        /// </summary>
        /// <value>The clickable text.</value>
        public string ClickableText => AppResources.BlueKeyUnderAgeTandCMessage;

        /// <summary>
        /// Gets a value indicating whether have multiple policies
        /// </summary>
        public bool HaveMultiplePolicies
        {
            get => this.haveMultiplePolicies;

            // SetProperty raises the change notification only when the value actually changes.
            // Here it is set from a thread-pool thread during initialization.
            private set => this.SetProperty(ref this.haveMultiplePolicies, value, "HaveMultiplePolicies");
        }

        /// <summary>
        /// Gets the view policies command.
        /// </summary>
        /// <value>The view policies command.</value>
        public RelayCommand ViewPoliciesCommand => this.viewPoliciesCommand ??=
            new RelayCommand(this.ViewPolicies);

        /// <summary>
        /// Gets the contact command.
        /// </summary>
        /// <value>The contact command.</value>
        public RelayCommand ContactCommand => this.contactCommand ??=
            new RelayCommand(this.Contact);

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>The close command.</value>
        public RelayCommand<bool> CloseCommand => this.closeCommand ??=
            new RelayCommand<bool>(this.Close);

        /// <summary>
        /// Gets the open terms and conditions command.
        /// </summary>
        /// <value>The open terms and conditions command.</value>
        public RelayCommand TermsAndConditionsCommand => this.termsAndConditionsCommand ??=
            new RelayCommand(this.OpenTermsAndConditions);

        /// <summary>
        /// Initializes the dependent services.
        /// </summary>
        /// <returns>a task</returns>
        private async Task InitializeAsync()
        {
            // The mutex is held for the whole initialization, so anything calling
            // WaitForInitializationAsync is held back until every step below has finished or one
            // has thrown.
            await this.initializationMutex.WaitAsync().ConfigureAwait(false);

            try
            {
                // The configured URL is awaited first (GetUriAsync gives null rather than throwing),
                // so a failing policy, push registration or pending-message step below leaves it set.
                var termsTask = this.configurationService.Value.GetUriAsync(ConfigurationKeys.UnderAgeTermsAndConditionsUrl).ConfigureAwait(false);
                this.termsAndConditionsUri = await termsTask;

                var policyGroupLinkedPolicy = await this.policyService.Value.
                    GetAllLinkedPoliciesAsync(CancellationToken.None).ConfigureAwait(false);
                // A null result or a single linked policy gives false. Only two or more policies
                // give true; for example, a length of 2 shows the view-policies option and a
                // length of 1 hides it.
                this.HaveMultiplePolicies = policyGroupLinkedPolicy != null && policyGroupLinkedPolicy.Length > 1;

                await this.pushNotificationRegistration.Value.QueuePnsHandleRegistrationAsync().ConfigureAwait(false);

                await this.messagingService.Value.CheckPendingMessagesAsync().ConfigureAwait(false);
            }
            finally
            {
                // Releasing in finally means a failing step still opens the gate, so waiters are
                // not blocked forever.
                this.initializationMutex.Release();
            }
        }

        /// <summary>
        /// Waits until the initialization has finished.
        /// </summary>
        /// <returns>a task</returns>
        private async Task WaitForInitializationAsync()
        {
            // The mutex is taken and given straight back. It works only as a gate that opens once
            // initialization has released it, and it never holds the mutex while the caller runs.
            await this.initializationMutex.WaitAsync().ConfigureAwait(false);
            this.initializationMutex.Release();
        }

        /// <summary>
        /// Views the policies.
        /// </summary>
        private void ViewPolicies()
        {
            this.analyticsService.Value.LogEvent(StringTable.Text386, null, false, false, null);

            this.navigationService.Value.NavigateTo(StringTable3.Get(21611));
        }

        /// <summary>
        /// handling contact command
        /// </summary>
        private async void Contact()
        {
            // RelayCommand takes a synchronous action, so this async void wrapper starts the work.
            // Exceptions from ContactAsync surface here rather than to the command.
            await this.ContactAsync();
        }

        /// <summary>
        /// Logs the contact event and opens the contact screen.
        /// </summary>
        /// <returns>a task</returns>
        private async Task ContactAsync()
        {
            // The lock is static, so contact, sign-out and terms actions from every instance run
            // one at a time. This keeps their analytics events and navigation in a fixed order.
            using (await analyticsLock.LockAsync().ConfigureAwait(false))
            {
                // Registration is started without awaiting, so the event logging and navigation
                // below do not wait for it while the lock is held.
                _ = Task.Run(this.QueuePnsRegistrationAsync).ConfigureAwait(false);
                this.analyticsService.Value.LogEvent(StringTable.Text384, null, false, false, null);
                this.navigationService.Value.NavigateTo(StringTable3.Get(20627));
            }
        }

        /// <summary>
        /// Queues the PNS handle registration.
        /// </summary>
        /// <returns>
        /// an awaitable task
        /// </returns>
        private async Task QueuePnsRegistrationAsync()
        {
            await this.pushNotificationRegistration.Value.QueuePnsHandleRegistrationAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The close button listener
        /// </summary>
        /// <param name="confirm">whether the user must confirm the sign out</param>
        private async void Close(bool confirm)
        {
            // Same wrapper pattern as Contact: the command's bool argument is passed through as
            // the confirm flag.
            await this.SignOutAsync(confirm);
        }

        /// <summary>
        /// Signs the user out, asking for confirmation first when requested.
        /// </summary>
        /// <param name="confirm">whether the user must confirm the sign out</param>
        /// <returns>a task</returns>
        private async Task SignOutAsync(bool confirm)
        {
            // The whole flow, including the wait for the user's answer, runs under the shared
            // lock. Other locked commands wait until the dialog is answered.
            using (await analyticsLock.LockAsync().ConfigureAwait(false))
            {
                // When confirm is false, no dialog is shown and no confirmation events are logged;
                // the sign-out goes ahead directly.
                if (confirm)
                {
                    this.analyticsService.Value.LogEvent(StringTable.Text385, null, false, false, null);

                    // The dialog reports its answer through a callback, and this completion source
                    // turns that callback into something that can be awaited. TrySetResult means a
                    // repeated callback is ignored instead of throwing.
                    var completion = new TaskCompletionSource<bool>();
                    await this.userFeedbackService.Value.ShowMessage(
                        AppResources.SignOutPopupMessage,
                        AppResources.SignOutPopupTitle,
                        AppResources.Yes,
                        AppResources.No,
                        result => completion.TrySetResult(result));

                    var tmpBool = await completion.Task;

                    // The chosen button is logged before the answer is acted on, so a "No" is
                    // recorded as well as a "Yes".
                    this.LogButtonEvent(StringTable.Text052, tmpBool ? AppResources.Yes : AppResources.No);

                    if (!tmpBool)
                    {
                        // Declining leaves the session and screen unchanged. Returning inside the
                        // using block still releases the lock.
                        return;
                    }
                }

                var session = this.sessionService.Value;

                // Change screen
                this.navigationService.Value.NavigateTo(StringTable3.Get(21620), false);

                // Navigation happens before logout, so the screen changes without waiting for the
                // logout to complete.
                await session.LogoutAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handle the underage url open.
        /// </summary>
        private async void OpenTermsAndConditions()
        {
            // Same wrapper pattern as Contact, for opening the terms page.
            await this.OpenTermsAndConditionsAsync();
        }

        /// <summary>
        /// Opens the underage terms and conditions once the initialization has finished.
        /// </summary>
        /// <returns>a task</returns>
        private async Task OpenTermsAndConditionsAsync()
        {
            using (await analyticsLock.LockAsync().ConfigureAwait(false))
            {
                // The terms page is opened only after initialization has released the mutex,
                // because termsAndConditionsUri is assigned in InitializeAsync.
                await this.WaitForInitializationAsync().ConfigureAwait(false);

                this.deviceService.Value.ShowWebPage(this.termsAndConditionsUri, false);
            }
        }

        /// <summary>
        /// Auxiliar method to send analytics events.
        /// </summary>
        /// <param name="eventName">events id</param>
        /// <param name="buttonName">analytics parameters</param>
        private void LogButtonEvent(
            string eventName,
            string buttonName)
        {
            // The event carries a single parameter pair holding the name of the button that was
            // pressed.
            var tmpObject = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text019, buttonName),
            };

            this.analyticsService.Value.LogEvent(eventName, tmpObject, false, false, null);
        }
    }
}
