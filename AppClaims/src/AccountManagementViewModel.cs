/*
 * View model for an account management screen that starts account actions, waits for their
 * completion messages and then logs analytics and shows a success banner. A tap on a change button
 * records the action in StartedAction and runs the inherited ExecuteAccountAction. Completion
 * arrives as an AccountActionMessage through the messenger subscription made in the constructor
 * and removed on deactivation. Only a message whose action matches StartedAction is handled. Both
 * command handlers share one async lock, so a tap waits until the previous handler has finished.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;

    /// <inheritdoc/>
    public sealed class AccountManagementViewModel : AccountActionsViewModel
    {
        public const string SecurityMessageKey = "mybupa.sign-in.security";

        private const string ContactsRoute = "ContactsPage";

        private readonly Lazy<IBackstackNavigationService> internalNavigationService;
        private readonly Lazy<IAnalyticsService> analyticsServiceLazy;
        private readonly Lazy<IMessenger> messengerLazy;
        /// <summary>
        /// Shared by both command handlers, so a second tap waits for the first handler's work to
        /// complete.
        /// </summary>
        private readonly AsyncLock asyncLock = new ();
        private bool showSuccessBanner;
        private RelayCommand navigateToContactsCommand;
        private RelayCommand<AccountManageAction> changeAccountManagementCommand;

        public AccountManagementViewModel(
            Lazy<IAccountManagementService> accountManagementService,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IBackstackNavigationService> internalNavigationService,
            Lazy<IMessenger> messengerLazy)
            : base(
                  accountManagementService,
                  userFeedbackService,
                  exceptionLogger,
                  analyticsService)
        {
            this.internalNavigationService = internalNavigationService;
            this.analyticsServiceLazy = analyticsService;
            this.messengerLazy = messengerLazy;
            // Subscribing here means completion messages reach this instance from construction
            // onward, until OnDeactivated removes the subscription.
            this.messengerLazy.Value.Register<AccountActionMessage>(this, this.OnAccountActionMessage);
        }

        /// <inheritdoc/>
        public AccountManageAction? StartedAction { get; private set; }

        /// <inheritdoc/>
        public bool ShowSuccessBanner
        {
            get => this.showSuccessBanner;
            private set => this.SetProperty(ref this.showSuccessBanner, value);
        }

        /// <inheritdoc/>
        public RelayCommand NavigateToContactsCommand
            => this.navigateToContactsCommand ??= new RelayCommand(async () => await this.NavigateToMemberContactsAsync());

        /// <inheritdoc/>
        public RelayCommand<AccountManageAction> ChangeAccountManagement =>
            this.changeAccountManagementCommand ??= new RelayCommand<AccountManageAction>(async action => await this.OnChangeManagementButtonTapped(action));

        /// <summary>
        /// Sets both values directly, skipping the message matching and analytics logging in
        /// OnAccountActionMessage.
        /// </summary>
        public void ApplyActionResult(AccountManageAction? startedAction, bool showSuccessBanner)
        {
            this.StartedAction = startedAction;
            this.ShowSuccessBanner = showSuccessBanner;
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Removes the subscription made in the constructor before the base deactivation runs.
            this.messengerLazy.Value.Unregister<AccountActionMessage>(this);
            base.OnDeactivated();
        }

        private async Task NavigateToMemberContactsAsync()
        {
            using (await this.asyncLock.LockAsync())
            {
                this.analyticsServiceLazy.Value.LogEvent(StringTable.Text221, null, false, true, null);
                this.internalNavigationService.Value.NavigateTo(ContactsRoute);
                // Cleared after navigating, so the banner is gone once the user has left for the
                // contacts route.
                this.ShowSuccessBanner = false;
            }
        }

        private async Task OnChangeManagementButtonTapped(AccountManageAction action)
        {
            using (await this.asyncLock.LockAsync())
            {
                // Recorded before the action is awaited, so a completion message sent while
                // ExecuteAccountAction runs already finds a matching StartedAction.
                this.StartedAction = action;
                await this.ExecuteAccountAction(action);
            }
        }

        /// <summary>
        /// Handles the message sent when an account management action has finished.
        /// </summary>
        /// <param name="recipient">The message recipient.</param>
        /// <param name="action">Account management action message.</param>
        private void OnAccountActionMessage(object recipient, AccountActionMessage action)
        {
            // A message is ignored when nothing is started or when it is for another action. For
            // example, with StartedAction null, an UpdateEmail message compares unequal and
            // returns here.
            if (action.Action != this.StartedAction)
            {
                return;
            }

            // Cleared before logging, so a repeated message for the same action fails the check
            // above and is neither logged nor shown twice.
            this.StartedAction = null;
            this.LogManageUpdate(action.Action);

            // UpdatePassword is logged but never sets the banner, and a matching message leaves a
            // banner that is already shown in place.
            if (action.Action == AccountManageAction.UpdateEmail || action.Action == AccountManageAction.UpdateMobile)
            {
                this.ShowSuccessBanner = true;
            }
        }

        private void LogManageUpdate(AccountManageAction action)
        {
            string updateType = string.Empty;
            string linkValue = string.Empty;

            // Only the three update actions set values. Any other action leaves both strings
            // empty, and the guard below returns without logging.
            switch (action)
            {
                case AccountManageAction.UpdatePassword:
                    updateType = StringTable.Text223;
                    linkValue = StringTable.Text218;
                    break;
                case AccountManageAction.UpdateMobile:
                    updateType = StringTable.Text223;
                    linkValue = StringTable.Text220;
                    break;
                case AccountManageAction.UpdateEmail:
                    updateType = StringTable.Text223;
                    linkValue = StringTable.Text219;
                    break;
            }

            if (string.IsNullOrEmpty(updateType) || string.IsNullOrEmpty(linkValue))
            {
                return;
            }

            // The event carries a single key/value pair that identifies which field was updated.
            // All three cases share the same event name.
            var parameters = new List<KeyValuePair<string, string>>
            {
                new (StringTable.Text019, linkValue),
            };
            this.analyticsServiceLazy.Value.LogEvent(updateType, parameters, false, true, null);
        }
    }
}
