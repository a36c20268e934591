/*
 * Tracks which account-security action was started from this screen and shows a success banner
 * when a matching completion message arrives on the shared messenger. The constructor subscribes
 * to AccountManageMessage, and HandleBannerTrigger compares each message's action with
 * StartedAction, clears it, logs analytics and, for mobile or email updates, sets
 * ShowSuccessBanner. Both commands call async methods that await the same async lock, so contact
 * navigation and starting an account action run one at a time. The subscription is removed in
 * OnDeactivated, and SetAccountResult lets a caller set the pending action and banner state
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Account security view model.
    /// </summary>
    public sealed class AccountSecurityViewModel : AccountManagementViewModelBase
    {
        /// <summary>
        /// analytics screen name.
        /// </summary>
        public const string SignInSecurityFeatureKey = "garvarel.sign-in.security";

        /// <summary>
        /// Each dependency is resolved only when its Value is first read.
        /// </summary>
        private readonly Lazy<INavigationService> navigationService;
        /// <summary>
        /// The same tracker is also handed to the base class; this copy serves the logging done
        /// here.
        /// </summary>
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<ISharedMessenger> sharedMessenger;
        private bool showSuccessBanner;
        /// <summary>
        /// Both command fields are created on first access to their property and then reused.
        /// </summary>
        private RelayCommand navigateToContactsCommand;
        private RelayCommand<AccountManageAction> changeAccountManagement;
        /// <summary>
        /// Null means no action from this page is awaiting a completion message.
        /// </summary>
        private AccountManageAction? startedAction;
        /// <summary>
        /// Shared by DismissBannerAndNavigateAsync and ApplyAccountActionAsync.
        /// </summary>
        private readonly AsyncLockProvider asyncLock = new AsyncLockProvider();

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountSecurityViewModel"/> class.
        /// </summary>
        /// <param name="accountManagementFlow">accountManagementFlow.</param>
        /// <param name="dialogService">dialogService.</param>
        /// <param name="loggingService">loggingService.</param>
        /// <param name="analyticsTracker">analyticsTracker.</param>
        /// <param name="navigationService">navigationService.</param>
        /// <param name="sharedMessenger">sharedMessenger.</param>
        public AccountSecurityViewModel(
            Lazy<IAccountManagementFlow> accountManagementFlow,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<ILoggingService> loggingService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<INavigationService> navigationService,
            Lazy<ISharedMessenger> sharedMessenger)
            : base(
                accountManagementFlow,
                dialogService,
                loggingService,
                analyticsTracker)
        {
            this.navigationService = navigationService;
            this.analyticsTracker = analyticsTracker;
            this.sharedMessenger = sharedMessenger;

            // Register for any events at the start of the page
            this.sharedMessenger.Value.Register<AccountManageMessage>(this, this.HandleBannerTrigger);
        }

        /// <summary>
        /// Gets a accountManageAction.
        /// </summary>
        public AccountManageAction? StartedAction
        {
            get => this.startedAction;
            // Plain assignment with no SetProperty call, unlike ShowSuccessBanner.
            private set => this.startedAction = value;
        }

        /// <summary>
        /// Gets a showSuccessBanner.
        /// </summary>
        public bool ShowSuccessBanner
        {
            get => this.showSuccessBanner;
            // Goes through SetProperty, unlike StartedAction's plain assignment.
            private set => this.SetProperty(ref this.showSuccessBanner, value);
        }

        /// <summary>
        /// Gets a RelayCommand navigateToContactsCommand.
        /// </summary>
        public RelayCommand NavigateToContactsCommand => this.navigateToContactsCommand ??= new RelayCommand(this.NavigateToContacts);

        /// <summary>
        /// Gets a RelayCommand changeAccountManagement.
        /// </summary>
        public RelayCommand<AccountManageAction> ChangeAccountManagement => this.changeAccountManagement ??= new RelayCommand<AccountManageAction>(this.ChangeAccountManagementAction);

        /// <summary>
        /// Sets the started account action and whether the success banner is shown.
        /// </summary>
        /// <param name="accountUpdateStart">accountUpdateStart.</param>
        /// <param name="updateComplete">updateComplete.</param>
        public void SetAccountResult(AccountManageAction? accountUpdateStart, bool updateComplete)
        {
            // Passing null clears the pending action, so later completion messages are ignored
            // until a new action starts.
            this.StartedAction = accountUpdateStart;
            this.ShowSuccessBanner = updateComplete;
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Without this the messenger would keep calling HandleBannerTrigger on this instance
            // after the page is deactivated.
            this.sharedMessenger.Value.Unregister<AccountManageMessage>(this);
            base.OnDeactivated();
        }

        private async Task DismissBannerAndNavigateAsync()
        {
            // Waits if an account action is still in progress, then holds the lock until the
            // banner is hidden.
            using (await this.asyncLock.LockAsync())
            {
                // The contact navigation event is logged before navigating.
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ContactNavigationEvent, null, false, true);
                ((NavigationService)this.navigationService.Value).NavigateTo(ResourceStrings.GetString(9278));
                // The banner is hidden only after the navigation call returns.
                this.ShowSuccessBanner = false;
            }
        }

        private async Task ApplyAccountActionAsync(AccountManageAction action)
        {
            // The lock stays held for the whole awaited handler, so a contact navigation request
            // waits until the action finishes.
            using (await this.asyncLock.LockAsync())
            {
                // raise that a change of details is underway
                this.StartedAction = action;
                // StartedAction is set before this await because HandleBannerTrigger takes no lock
                // and may run while the handler is still in progress.
                await this.HandleAccountManageActionAsync(action);
            }
        }

        /// <summary>
        /// Called by the messenger for every AccountManageMessage, including those triggered from
        /// other pages.
        /// </summary>
        private void HandleBannerTrigger(object recipient, AccountManageMessage message)
        {
            // Ignore any messages that are not for an update that has been triggered from this page
            if (this.StartedAction != message.AccountAction)
            {
                // If no action is pending, StartedAction is null and every message is ignored
                // here.
                return;
            }

            // clear the triggered event
            this.StartedAction = null;

            // raise the configured banner message
            this.ShowBannerSuccess(message.AccountAction);
            // For example, an UpdatePassword message clears the pending action and logs analytics,
            // but the banner stays as it was.
            if (message.AccountAction == AccountManageAction.UpdateMobile || message.AccountAction == AccountManageAction.UpdateEmail)
            {
                this.ShowSuccessBanner = true;
            }
        }

        private void ShowBannerSuccess(AccountManageAction action)
        {
            // Starts as null; an action other than the three listed leaves it null, so the check
            // below returns without logging.
            string analyticEvent = default;
            string successMessage = string.Empty;

            switch (action)
            {
                case AccountManageAction.UpdatePassword:
                    analyticEvent = AnalyticsEvents.SuccessBannerEvent;
                    successMessage = AnalyticsEvents.ChangePasswordSuccessMessage;
                    break;
                case AccountManageAction.UpdateMobile:
                    analyticEvent = AnalyticsEvents.SuccessBannerEvent;
                    successMessage = AnalyticsEvents.ChangeMobileSuccessMessage;
                    break;
                case AccountManageAction.UpdateEmail:
                    analyticEvent = AnalyticsEvents.SuccessBannerEvent;
                    successMessage = AnalyticsEvents.ChangeEmailSuccessMessage;
                    break;
            }

            if (string.IsNullOrEmpty(analyticEvent) || string.IsNullOrEmpty(successMessage))
            {
                return;
            }

            // Logs a single key-value pair that carries the success text for the action.
            this.analyticsTracker.Value.LogEvent(analyticEvent, new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>()
            {
                new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.SuccessBannerTextStatus, successMessage),
            }, false, true);
        }

        /// <summary>
        /// RelayCommand takes a synchronous delegate, so this async void wrapper awaits the
        /// lock-guarded method.
        /// </summary>
        private async void NavigateToContacts()
        {
            await this.DismissBannerAndNavigateAsync();
        }

        /// <summary>
        /// Same wrapper pattern for the parameterised command, passing the command argument through
        /// unchanged.
        /// </summary>
        private async void ChangeAccountManagementAction(AccountManageAction action)
        {
            await this.ApplyAccountActionAsync(action);
        }
    }
}
