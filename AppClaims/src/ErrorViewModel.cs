/*
 * Drives an error screen. Setting Reason picks the title, the message and whether retry is
 * offered, and four lazily built commands handle retry, close, contact and sign-out. The retry,
 * close and contact commands first report the user's choice to analytics through TrackAction,
 * which uses the current Reason to pick the screen and action names and to choose between LogEvent
 * and LogErrorEvent; it logs nothing while Reason is null. Services arrive wrapped in Lazy and are
 * resolved only when Value is first read. The constructor starts push handle registration,
 * followed by a pending message check, on a background task that it does not await.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Navigation;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    /// <summary>
    /// The navigation error page.
    /// </summary>
    public sealed class ErrorViewModel : ViewModelBase
    {
        /// <summary>
        /// Analytics tag for the onboarding error.
        /// </summary>
        public const string OnboardingErrorTag = "onboarding.error";

        /// <summary>
        /// Static, so one lock object is shared by every ErrorViewModel; SignOutAsync holds it
        /// around LogoutAsync.
        /// </summary>
        private static readonly AsyncLock signOutLock = new AsyncLock();

        /// <summary>
        /// Each service is resolved through Value only where it is used. Building the view model
        /// therefore resolves nothing directly, apart from the push registration and messaging
        /// services that the background task started in the constructor reads.
        /// </summary>
        private readonly Lazy<IBackstackNavigationService> navigationService;
        private readonly Lazy<IUserFeedbackService> alertService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IPolicyLinking> linkingServices;
        private readonly Lazy<IMessagingService> messagingService;
        private readonly Lazy<IPushNotificationRegistration> pushNotificationRegistrationHandlerService;
        private readonly Lazy<IMessenger> messenger;

        /// <summary>
        /// These fields start null. Each is created on the first read of its matching property, and
        /// that same instance is returned on every later read.
        /// </summary>
        private RelayCommand<Action<bool>> retryCommand;
        private RelayCommand<Action<bool>> closeCommand;
        private RelayCommand contactCommand;
        private RelayCommand signOutCommand;
        /// <summary>
        /// Null until assigned, so Title, Message and CanRetry keep their defaults until Reason
        /// first changes; TrackAction logs nothing while this is null.
        /// </summary>
        private ErrorReason? reason;
        private string title;
        private string message;
        private bool canRetry;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">navigation service.</param>
        /// <param name="alertService">alert service.</param>
        /// <param name="analyticsService">analytics service.</param>
        /// <param name="linkingServices">linking services.</param>
        /// <param name="appHandler">push notification registration.</param>
        /// <param name="messagingService">messaging service.</param>
        /// <param name="messenger">messenger.</param>
        public ErrorViewModel(
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IUserFeedbackService> alertService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IPolicyLinking> linkingServices,
            Lazy<IPushNotificationRegistration> appHandler,
            Lazy<IMessagingService> messagingService,
            Lazy<IMessenger> messenger)
        {
            this.navigationService = navigationService;
            this.alertService = alertService;
            this.analyticsService = analyticsService;
            this.linkingServices = linkingServices;
            this.pushNotificationRegistrationHandlerService = appHandler;
            this.messagingService = messagingService;
            this.messenger = messenger;
            // Started without awaiting, so the constructor returns at once. Registration runs
            // first and the pending message check follows; the returned task is not observed here.
            Task.Run(this.InitializePNSHandlerAsync);
        }

        /// <summary>
        /// The reason of the error.
        /// </summary>
        public enum ErrorReason
        {
            /// <summary>
            /// TrackAction sends Reason.ToString() as the error detail, so analytics receives the
            /// member name, not these numbers.
            /// </summary>
            GetMembershipsApi = 0,
            NoActivePolicies = 1,
            LoadingAccessVerification = 2,
            TechnicalError = 3,
        }

        /// <summary>
        /// Used only as input to TrackAction, to choose the analytics action name.
        /// </summary>
        private enum ErrorScreenAction
        {
            Retry = 0,
            Contact = 1,
            SignOut = 2,
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return this.title; }
            private set { this.SetProperty(ref this.title, value); }
        }

        /// <summary>
        /// Gets the message
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get { return this.message; }
            private set { this.SetProperty(ref this.message, value); }
        }

        /// <summary>
        /// Gets a value indicating whether retry is allowed.
        /// </summary>
        /// <value>true if retry is allowed.</value>
        public bool CanRetry
        {
            get { return this.canRetry; }
            private set { this.SetProperty(ref this.canRetry, value); }
        }

        /// <summary>
        /// Gets the retry command.
        /// </summary>
        /// <value>The retry command.</value>
        public RelayCommand<Action<bool>> RetryCommand => this.retryCommand ??= new RelayCommand<Action<bool>>(async (onRetry) => await this.RetryAsync(onRetry));

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>The close command.</value>
        public RelayCommand<Action<bool>> CloseCommand => this.closeCommand ??= new RelayCommand<Action<bool>>(async (toRetry) => await this.CloseAsync(toRetry));

        /// <summary>
        /// Gets the contact command.
        /// </summary>
        /// <value>The contact command.</value>
        public RelayCommand ContactCommand => this.contactCommand ??= new RelayCommand(this.ContactBrand);

        /// <summary>
        /// Gets the SignOutCommand command.
        /// </summary>
        /// <value>The SignOutCommand command.</value>
        public RelayCommand SignOutCommand => this.signOutCommand ??= new RelayCommand(async () => await this.SignOutAsync());

        /// <summary>
        /// Gets or sets the error reason.
        /// </summary>
        public ErrorReason? Reason
        {
            get { return this.reason; }
            set
            {
                // UpdateVariables runs only when SetProperty reports a change, so assigning the
                // same reason again does not recompute the texts.
                if (this.SetProperty(ref this.reason, value))
                {
                    this.UpdateVariables();
                }
            }
        }

        /// <summary>
        /// Initializes the PNS handler asynchronous.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task InitializePNSHandlerAsync()
        {
            // Because of ConfigureAwait(false), the message check may continue on a thread pool
            // thread. It starts only after registration completes.
            await this.pushNotificationRegistrationHandlerService.Value.QueuePnsHandleRegistrationAsync().ConfigureAwait(false);
            await this.CheckPendingMessagesAsync();
        }

        /// <summary>
        /// Queues the PNS handle registration.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task RegisterPushHandleAsync()
        {
            // Called in the background from ContactBrand, which does not wait for it.
            await this.pushNotificationRegistrationHandlerService.Value.QueuePnsHandleRegistrationAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Checks the pending messages.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task CheckPendingMessagesAsync()
        {
            await this.messagingService.Value.CheckPendingMessagesAsync();
        }

        /// <summary>
        /// Updates the variables.
        /// </summary>
        private void UpdateVariables()
        {
            // GetMembershipsApi and LoadingAccessVerification give the generic texts with CanRetry
            // true. NoActivePolicies gives its own title and message with retry off.
            // TechnicalError, or a change back to null, reaches default, which shows the generic
            // texts with retry off.
            switch (this.Reason)
            {
                case ErrorReason.GetMembershipsApi:
                case ErrorReason.LoadingAccessVerification:
                    {
                        this.CanRetry = true;
                        this.Title = AppResources.BlueKeyGenericErrorTitle;
                        this.Message = AppResources.BlueKeyGenericErrorMessage;
                    }

                    break;

                case ErrorReason.NoActivePolicies:
                    {
                        this.CanRetry = false;
                        this.Message = AppResources.BlueKeyNoActivePoliciesMessage;
                        this.Title = AppResources.BlueKeyNoActivePoliciesTitle;
                    }

                    break;

                default:
                    {
                        this.CanRetry = false;
                        this.Message = AppResources.BlueKeyGenericErrorMessage;
                        this.Title = AppResources.BlueKeyGenericErrorTitle;
                    }

                    break;
            }
        }

        /// <summary>
        /// Retries the asynchronous.
        /// </summary>
        /// <param name="onRetry">onRetry.</param>
        /// <returns>The retry async.</returns>
        private async Task RetryAsync(Action<bool> onRetry)
        {
            // Tracked for every reason, before the reason check below decides whether anything
            // else happens.
            this.TrackAction(ErrorScreenAction.Retry);

            // Only the two reasons for which UpdateVariables enables retry start policy linking.
            // For any other reason the command ends after tracking.
            if (this.Reason is ErrorReason.GetMembershipsApi or ErrorReason.LoadingAccessVerification)
            {
                // The callback receives false first, then a 100 ms pause passes before the toggle
                // message and the linking start.
                onRetry?.Invoke(false);
                await Task.Delay(100);

                try
                {
                    // A toggle with true is sent before linking, and the finally block sends
                    // false, so listeners get the off toggle even if DoPolicyLinkingAsync throws.
                    this.messenger.Value.Send(new ToggleMessage(this, true));
                    await this.linkingServices.Value.DoPolicyLinkingAsync(true);
                }
                finally
                {
                    this.messenger.Value.Send(new ToggleMessage(this, false));
                }
            }
        }

        /// <summary>
        /// Closes the asynchronous.
        /// </summary>
        /// <param name="onClose">onClose.</param>
        /// <returns>Close async.</returns>
        private async Task CloseAsync(Action<bool> onClose)
        {
            // Recorded before the confirmation is shown, so it is logged whether the user then
            // picks Yes or No.
            this.TrackAction(ErrorScreenAction.SignOut);

            // The code below treats a true result as the Yes answer, both for logging and for
            // deciding whether to close.
            var shouldClose = await this.alertService.Value.ShowMessage(AppResources.SignOutPopupMessage, AppResources.SignOutPopupTitle, AppResources.Yes, AppResources.No, null);

            // Logs the chosen answer as the value, with the screen name added.
            this.LogEvent(StringTable.Text052, shouldClose ? AppResources.Yes : AppResources.No, true);

            if (shouldClose)
            {
                // The callback runs only on Yes, and always with true; on No nothing further
                // happens.
                onClose?.Invoke(true);
            }
        }

        /// <summary>
        /// Contacts the brand.
        /// </summary>
        private void ContactBrand()
        {
            // Tracks the contact action, then logs a separate analytics event that takes no
            // parameters.
            this.TrackAction(ErrorScreenAction.Contact);
            this.analyticsService.Value.LogEvent(StringTable2.Text051, null, true, false, null);
            // Registration is queued in the background without waiting, so navigation follows
            // immediately.
            Task.Run(this.RegisterPushHandleAsync);
            // The current Reason is passed as the navigation parameter and may be null.
            this.navigationService.Value.NavigateTo(NavigationTokens.ContactBrandErrorView, this.Reason);
        }

        /// <summary>
        /// Signs the user out asynchronous.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task SignOutAsync()
        {
            // The wait indicator is shown before the lock is taken, so a sign-out that is waiting
            // on the lock already shows it.
            await this.alertService.Value.ShowWaitAsync();

            try
            {
                // The lock is released when the object returned by LockAsync is disposed at the
                // end of this using block, including when LogoutAsync throws.
                using (await signOutLock.LockAsync())
                {
                    await this.linkingServices.Value.LogoutAsync();
                }
            }
            finally
            {
                // Dismissal and navigation to the login view sit in finally, so both happen even
                // when LogoutAsync throws; any such exception still propagates afterwards.
                await this.alertService.Value.DismissWaitAsync();
                this.navigationService.Value.NavigateTo(NavigationTokens.LoginView, false);
            }
        }

        /// <summary>
        /// Tracks an action taken on the error screen.
        /// </summary>
        /// <param name="action">The action.</param>
        private void TrackAction(ErrorScreenAction action)
        {
            // With no reason set there is no screen to attribute the action to, so nothing is
            // logged.
            if (!this.Reason.HasValue)
            {
                return;
            }

            // NoActivePolicies has its own screen name, and every other reason shares a single
            // one.
            var screenName = this.Reason == ErrorReason.NoActivePolicies ? StringTable2.Text086 : StringTable2.Text016;

            string actionName;
            switch (action)
            {
                case ErrorScreenAction.SignOut:
                    // Sign-out and contact names depend on whether the reason is NoActivePolicies,
                    // while retry uses one name for every reason.
                    actionName = this.Reason == ErrorReason.NoActivePolicies ? StringTable.Text383 : StringTable.Text050;
                    break;

                case ErrorScreenAction.Contact:
                    actionName = this.Reason == ErrorReason.NoActivePolicies ? StringTable.Text382 : StringTable.Text049;
                    break;

                case ErrorScreenAction.Retry:
                    actionName = StringTable.Text048;
                    break;

                default:
                    // Not reached for the three defined actions; an empty name makes the check
                    // below return without logging.
                    actionName = string.Empty;
                    break;
            }

            if (string.IsNullOrEmpty(actionName))
            {
                return;
            }

            // NoActivePolicies is logged as a plain event with the action as the value and no
            // screen name. Other reasons go to LogErrorEvent: for example, Retry with
            // GetMembershipsApi sends screen name StringTable2.Text016 and the detail
            // "GetMembershipsApi".
            if (this.Reason == ErrorReason.NoActivePolicies)
            {
                this.LogEvent(screenName, actionName, false);
                return;
            }

            this.LogErrorEvent(screenName, actionName, this.Reason.ToString());
        }

        /// <summary>
        /// Logs an analytics event with a value.
        /// </summary>
        /// <param name="eventName">The event name.</param>
        /// <param name="value">The value.</param>
        /// <param name="includeScreenName">Whether the screen name is added.</param>
        private void LogEvent(string eventName, string value, bool includeScreenName = false)
        {
            // The value is always sent under the same key, and the screen-name pair is appended
            // only when includeScreenName is true.
            var parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text019, value),
            };

            if (includeScreenName)
            {
                // Uses the same screen choice as TrackAction: the NoActivePolicies screen name, or
                // the shared one for every other reason.
                var screenName = this.Reason == ErrorReason.NoActivePolicies ? StringTable2.Text086 : StringTable2.Text016;
                parameters.Add(new KeyValuePair<string, string>(StringTable.Text024, screenName));
            }

            this.analyticsService.Value.LogEvent(eventName, parameters, false, false, null);
        }

        /// <summary>
        /// Logs an analytics event with the error detail.
        /// </summary>
        /// <param name="screenName">The screen name.</param>
        /// <param name="eventName">The event name.</param>
        /// <param name="errorDetail">The error detail.</param>
        private void LogErrorEvent(string screenName, string eventName, string errorDetail)
        {
            // Here the action name becomes the event name, and the parameter list carries the
            // screen name and the error detail.
            this.analyticsService.Value.LogEvent(
                eventName,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text024, screenName),
                    new KeyValuePair<string, string>(StringTable.Text014, errorDetail),
                },
                false,
                false,
                null);
        }
    }
}
