using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// VM to Email
    /// </summary>
    public sealed class RegisterEmailViewModel : ContactEditorBase<RegisterEmailViewModel, EmailAddress2>
    {
        private readonly Lazy<IPersonContactInfo> contactService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IExceptionLogger> exceptionService;
        private string emailAddress;
        private static readonly Lazy<Regex> EmailRegex = new Lazy<Regex>(() => new Regex("^((?!\\.)[\\w-_.]*[^.])(@\\w+)(\\.\\w+(\\.\\w+)?[^.\\W])$", RegexOptions.IgnoreCase));

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterEmailViewModel"/> class.
        /// </summary>
        /// <param name="contactApi">Contact Api</param>
        /// <param name="contactService">Contact Service</param>
        /// <param name="feedbackService">User Feedback Service</param>
        /// <param name="exceptionService">Exception Service</param>
        /// <param name="session">Membership Session</param>
        /// <param name="analyticsService">Analytics Service</param>
        /// <param name="mainThreadDispatcher">Main Thread Dispatcher</param>
        public RegisterEmailViewModel(Lazy<IContactApi> contactApi, Lazy<IPersonContactInfo> contactService, Lazy<IUserFeedbackService> feedbackService, Lazy<IExceptionLogger> exceptionService, Lazy<IMembershipSession> session, Lazy<IAnalyticsService> analyticsService, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
            : base(contactApi, feedbackService, exceptionService, session, mainThreadDispatcher)
        {
            this.contactService = contactService;
            this.analyticsService = analyticsService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.exceptionService = exceptionService;

            // An empty or null address is tested as an empty string, which the pattern never
            // matches, so a blank field always fails this rule with the error text.
            this.AddRule(vm => vm.EmailAddress, vm =>
                EmailRegex.Value.IsMatch(string.IsNullOrEmpty(vm.EmailAddress) ? string.Empty : vm.EmailAddress), AppResources.RegisterEmailAddressErrorText);
        }

        /// <summary>
        /// Gets or sets email address
        /// </summary>
        public string EmailAddress
        {
            get => this.emailAddress;
            set
            {
                // IsDirty depends on this value, so its change is raised only when the stored
                // value actually changed.
                if (this.SetProperty(ref this.emailAddress, value))
                {
                    this.OnPropertyChanged(nameof(IsDirty));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the contact option is unknown
        /// </summary>
        public bool IsUnknown => this.Contact?.IsUnknown ?? false;

        /// <summary>
        /// Gets a value indicating whether the model is dirty
        /// </summary>
        public override bool IsDirty => !string.Equals(this.Contact?.EmailAddress, this.EmailAddress, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Init Data
        /// </summary>
        /// <param name="model">Model</param>
        public override void InitData(ContactSelection<EmailAddress2> model)
        {
            // The field is set before the base initialisation, so IsDirty and validation run
            // against the loaded contact once the base sets it.
            this.EmailAddress = model.Contact?.EmailAddress;
            base.InitData(model);
        }

        /// <summary>
        /// Saves the email address as the primary email contact
        /// </summary>
        /// <param name="updateAction">Update Action call back</param>
        /// <returns>A task.</returns>
        protected override async Task OnSaveAsync(Action updateAction)
        {
            this.analyticsService.Value.LogEvent(StringTable.Text230, null);
            var email = this.Contact;
            if (email == null)
            {
                // With no existing contact, a new primary email record is created; the remaining
                // fields are set below for both new and existing records.
                email = new EmailAddress2 { IsCleared = false, IsUnknown = false, IsVerified = true, IsInferred = false };
            }

            email.ContactType = PersonContactType.Email;
            email.LocatorType = LocatorType.PrimaryEmail;
            email.EmailAddress = this.EmailAddress;
            // This is set again because an existing contact may arrive unverified.
            email.IsVerified = true;
            await this.UpdateContactAsync(email, updateAction);
        }

        /// <summary>
        /// This is an abstract member that needs to be extended in the child class where it will contain the logic on how to perform a ViewModel specific save operation
        /// </summary>
        /// <returns>This returns the task after running the save operations</returns>
        protected override async Task OnAfterSaveAsync()
        {
            // The shared contact service takes the current contact as its primary email, so other
            // screens read the saved value.
            this.contactService.Value.PrimaryEmail = this.Contact;
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Runs after the contact method has been deleted.
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task OnAfterDeleteAsync()
        {
            await this.contactService.Value.DeleteAsync(ContactType.Address);
        }

        /// <summary>
        /// Calls api to delete contact method
        /// </summary>
        /// <param name="updateAction">Invoke on successfull deletion</param>
        /// <returns>Task.</returns>
        protected override async Task OnDeleteAsync(Action updateAction)
        {
            // Deletion is sent only for a contact the server has already assigned an id; otherwise
            // nothing happens.
            if (this.Contact.ContactId != null)
            {
                // The record is marked cleared before the call; if the call fails the mark is
                // reset.
                this.Contact.IsCleared = true;
                this.analyticsService.Value.LogEvent(StringTable.Text231);
                try
                {
                    await this.ContactApi.Value.DeleteContactAsync(this.Contact.ContactId.Value, System.Threading.CancellationToken.None);
                    // Runs only after the delete call returns without throwing.
                    await this.RunAfterDeleteAsync(updateAction, null);
                }
                catch (Exception exception)
                {
                    // Failures are logged and passed on, so the caller shows its error and the
                    // after-delete step is skipped.
                    this.Contact.IsCleared = false;
                    await this.exceptionService.Value.LogHandledExceptionAsync(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks if the user has a duplicate email address
        /// </summary>
        /// <returns>A task.</returns>
        protected override async Task<bool> CheckDuplicateAsync()
        {
            // The alternate-address comparison runs only when at least one stored email has text;
            // with both empty, nothing counts as a duplicate.
            if ((this.contactService.Value?.PrimaryEmail != null && !string.IsNullOrEmpty(this.contactService.Value?.PrimaryEmail?.EmailAddress))
            || (this.contactService.Value?.AlternateEmail != null && !string.IsNullOrEmpty(this.contactService.Value?.AlternateEmail?.EmailAddress)))
            {
                var isDuplicate = this.contactService.Value?.AlternateEmail?.EmailAddress?.Equals(this.EmailAddress, StringComparison.InvariantCultureIgnoreCase) ?? false;
                if (isDuplicate)
                {
                    // The error dialog is shown here, and true is returned so the caller can stop
                    // the save.
                    this.Dialogs.Value.ShowError(AppResources.DuplicateEmailError, AppResources.DuplicateContactErrorTitle, AppResources.OkButton, null);
                }

                return isDuplicate;
            }

            return false;
        }

        /// <summary>
        /// Updates the contact.
        /// </summary>
        /// <param name="email">a contact to be updated</param>
        /// <param name="updateAction">the action to perform to redraw the UI</param>
        /// <returns>A task.</returns>
        private async Task UpdateContactAsync(EmailAddress2 email, Action updateAction)
        {
            // The shared PersonId identifies the member, and the request cannot be cancelled.
            var response = await this.ContactApi.Value.SubmitEmailAddressRequestAsync(this.PersonId, email, CancellationToken.None);
            // The after-save step runs only when the base accepts the response, so a rejected
            // submit leaves the stored primary email untouched.
            if (await this.ApplyContactResponseAsync(email, response))
            {
                await this.RunAfterSaveAsync(updateAction, null);
            }
        }
    }
}
