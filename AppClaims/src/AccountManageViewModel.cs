namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Android.OS;
    using Android.Text;
    using Android.Views;
    using AndroidX.RecyclerView.Widget;
    using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
    using CommunityToolkit.Mvvm.Input;

    /// <summary>
    /// Account manage view model.
    /// </summary>
    public sealed class AccountManageViewModel : AccountActionsViewModel
    {
        /// <summary>
        /// Delete account.
        /// </summary>
        public const string DeleteAccountTag = "delete.account";

        /// <summary>
        /// Kept lazy so the navigation service is only resolved when the member opens the contact
        /// page.
        /// </summary>
        private readonly Lazy<IBackstackNavigationService> navigationService;
        private readonly Lazy<IAnalyticsService> analytics;
        private RelayCommand deleteAccountCommand;
        private RelayCommand contactUsCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountManageViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">An instance of <see cref="IBackstackNavigationService"/> interface.</param>
        /// <param name="userFeedbackService">An instance of <see cref="IUserFeedbackService"/> interface.</param>
        /// <param name="exceptionLogger">An instance of <see cref="IExceptionLogger"/> interface.</param>
        /// <param name="accountManagementService">An instance of <see cref="IAccountManagementService"/> interface.</param>
        /// <param name="analyticsService">An instance of <see cref="IAnalyticsService"/> interface.</param>
        public AccountManageViewModel(Lazy<IBackstackNavigationService> navigationService, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IExceptionLogger> exceptionLogger, Lazy<IAccountManagementService> accountManagementService, Lazy<IAnalyticsService> analyticsService)
            : base(accountManagementService, userFeedbackService, exceptionLogger, analyticsService)
        {
            this.navigationService = navigationService;
            // The same lazy analytics instance also goes to the base class; both share one
            // resolved service.
            this.analytics = analyticsService;
        }

        /// <summary>
        /// Gets the Delete Account command.
        /// </summary>
        public RelayCommand DeleteAccountCommand => this.deleteAccountCommand ??= new RelayCommand(this.DeleteAccount);

        /// <summary>
        /// Gets the information.
        /// </summary>
        public RelayCommand ContactUsCommand => this.contactUsCommand ??= new RelayCommand(this.ContactUs);

        private async Task SetAccountManagementReviewStage()
        {
            // The delete action runs first, so the event is recorded only after it completes; if
            // it throws, the event is never logged.
            await this.ExecuteAccountAction(AccountManageAction.DeleteAccount);

            this.analytics.Value.LogEvent(StringTable.Text225, null, false, false, null);
        }

        private void ContactUs()
        {
            // Navigation only; opening the contact page records no analytics event and starts no
            // account action.
            this.navigationService.Value.NavigateTo(PageId.SettingsContactMyHealthManagePageId);
        }

        /// <summary>
        /// Async void because RelayCommand takes a synchronous action; an exception escaping here
        /// cannot be awaited by the caller.
        /// </summary>
        private async void DeleteAccount()
        {
            await this.SetAccountManagementReviewStage();
        }
    }
}
