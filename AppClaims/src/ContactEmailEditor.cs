namespace App.Claims
{
    using System;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Class ContactEmailEditor.
    /// Implements the <see cref="ContactEditorBase{ContactEmailEditor, EmailDetails}" />.
    /// </summary>
    /// <seealso cref="ContactEditorBase{ContactEmailEditor, EmailDetails}" />
    public sealed class ContactEmailEditor : ContactEditorBase<ContactEmailEditor, EmailDetails>
    {
        /// <summary>
        /// The reg ex email.
        /// </summary>
        private static readonly Lazy<Regex> RegExEmail = new Lazy<Regex>(() => new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$", RegexOptions.IgnoreCase));

        /// <summary>
        /// The contacts service lazy.
        /// </summary>
        private readonly Lazy<IContactDetails> contactsService;

        /// <summary>
        /// The logging service.
        /// </summary>
        private readonly Lazy<ILoggingService> loggingService;

        /// <summary>
        /// The analytics service.
        /// </summary>
        private readonly Lazy<IAnalyticsTracker> analyticsService;

        /// <summary>
        /// The main thread dispatcher.
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// Backing field for <see cref="EmailAddress"/>.
        /// </summary>
        private string emailAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactEmailEditor"/> class.
        /// </summary>
        /// <param name="contactApi">The contact API.</param>
        /// <param name="contactsService">The contacts service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="loggingService">The logging service.</param>
        /// <param name="routingService">The routing service.</param>
        /// <param name="analyticsService">The analytics Service.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        public ContactEmailEditor(
            Lazy<IContactApi> contactApi,
            Lazy<IContactDetails> contactsService,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<ILoggingService> loggingService,
            Lazy<MembershipService> routingService,
            Lazy<IAnalyticsTracker> analyticsService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
            : base(contactApi, dialogService, loggingService, routingService, mainThreadDispatcher)
        {
            this.contactsService = contactsService;
            this.loggingService = loggingService;
            this.analyticsService = analyticsService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.AddValidator(vm => vm.EmailAddress, vm => RegExEmail.Value.IsMatch(string.IsNullOrEmpty(vm.EmailAddress) ? string.Empty : vm.EmailAddress), AppResources.RegisterEmailAddressErrorText);
        }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        /// <value>The email address.</value>
        public string EmailAddress
        {
            get => this.emailAddress;
            set
            {
                // SetProperty returns false when the value is unchanged; returning early avoids a
                // second change notification for the same value.
                if (!this.SetProperty(ref this.emailAddress, value))
                {
                    return;
                }

                this.OnPropertyChanged(nameof(this.EmailAddress));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is unknown.
        /// </summary>
        /// <value><c>true</c> if this instance is unknown; otherwise, <c>false</c>.</value>
        public bool IsUnknown
        {
            get
            {
                return this.Contact?.IsUnknown ?? false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value><c>true</c> if this instance is dirty; otherwise, <c>false</c>.</value>
        public override bool IsDirty => !string.Equals(this.Contact?.EmailAddress, this.EmailAddress, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Initializes the data.
        /// </summary>
        /// <param name="viewData">The data for the page.</param>
        public override void InitData(ContactNavigationState<EmailDetails> viewData)
        {
            // The address is set before the base initialisation runs, so whatever the base does
            // with the contact already sees the edited value equal to the stored one.
            this.EmailAddress = viewData.Contact?.EmailAddress;
            base.InitData(viewData);
        }

        /// <summary>
        /// Saves the contact.
        /// </summary>
        /// <param name="endPageAction">The end page action.</param>
        /// <returns>The task.</returns>
        protected override async Task OnSaveAsync(Action endPageAction)
        {
            var contact = this.Contact;
            this.analyticsService.Value.LogEvent(AnalyticsEvents.EditEmailAddressSave, null);

            if (contact == null)
            {
                // With no existing contact a new record is built; the flags below are then
                // overwritten or fixed so the request is always sent as a verified primary email.
                contact = new EmailDetails
                {
                    IsCleared = false,
                    IsUnknown = false,
                    IsVerified = true,
                    IsInferred = false,
                };
            }

            contact.ContactType = PersonContactType.Email;
            contact.LocatorType = LocatorType.PrimaryEmail;
            contact.EmailAddress = this.EmailAddress;
            // Set again because an existing contact may carry IsVerified false; every saved
            // address is submitted as verified.
            contact.IsVerified = true;

            await this.SubmitEmailAsync(contact, endPageAction);
        }

        /// <summary>
        /// Called when [save asynchronous].
        /// </summary>
        /// <returns>The task.</returns>
        protected override Task OnAfterSaveAsync()
        {
            // Stores the editor's Contact, not the local object built in OnSaveAsync; when Contact
            // was null before saving, the cache gets whatever the base has assigned by now.
            this.contactsService.Value.PrimaryEmail = this.Contact;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Called when [after delete asynchronous].
        /// </summary>
        /// <returns>The task.</returns>
        protected override async Task OnAfterDeleteAsync()
        {
            await this.contactsService.Value.DeleteAsync(DeleteReason.Superseded);
        }

        /// <summary>
        /// Called when [delete asynchronous].
        /// </summary>
        /// <param name="endPageAction">The end page action.</param>
        /// <returns>The task.</returns>
        protected override async Task OnDeleteAsync(Action endPageAction)
        {
            // A contact without a server id was never stored remotely, so there is nothing to
            // delete and the page stays open. This assumes Contact is not null here.
            if (this.Contact.ContactId == null)
            {
                return;
            }

            // Marked cleared before the request; if the request fails the flag is reset on the
            // in-memory contact.
            this.Contact.IsCleared = true;
            this.analyticsService.Value.LogEvent(AnalyticsEvents.EditEmailAddressDelete, null);

            try
            {
                await this.ContactApi.Value.DeleteContactAsync((long)this.Contact.ContactId);
                await this.CompleteDeleteAsync(endPageAction, null);
            }
            catch (Exception e)
            {
                this.Contact.IsCleared = false;
                await this.loggingService.Value.LogHandledExceptionAsync(e);
                throw;
            }
        }

        /// <summary>
        /// Checks the duplicate asynchronous.
        /// </summary>
        /// <returns>The result of a boolean value.</returns>
        protected override async Task<bool> CheckDuplicateAsync()
        {
            // With neither an alternate nor a primary address cached there is nothing to compare
            // against, so no duplicate is reported and no dialog is shown.
            if (string.IsNullOrEmpty(this.contactsService?.Value.AlternateEmail?.EmailAddress) &&
                string.IsNullOrEmpty(this.contactsService?.Value.PrimaryEmail?.EmailAddress))
            {
                return false;
            }

            // Only the alternate address counts as a duplicate; a match against the stored primary
            // address returns false, so re-saving the unchanged primary is not blocked. The
            // comparison ignores case, matching IsDirty.
            var sameAsAlternate = this.contactsService?.Value.AlternateEmail?.EmailAddress?.Equals(this.EmailAddress, StringComparison.InvariantCultureIgnoreCase) ?? false;

            if (sameAsAlternate)
            {
                ((IDialogService)this.WaitIndicator.Value).ShowError(AppResources.DuplicateEmailError, AppResources.DuplicateContactErrorTitle, AppResources.OkButton, null);
            }

            return sameAsAlternate;
        }

        /// <summary>
        /// Updates the contact.
        /// </summary>
        /// <param name="contact">The contact.</param>
        /// <param name="endPageAction">The end page action.</param>
        /// <exception cref="Exception">Throws Network Exception.</exception>
        private async Task SubmitEmailAsync(EmailDetails contact, Action endPageAction)
        {
            var response = await this.ContactApi.Value.SubmitEmailAddressRequestAsync(this.PersonId, contact);
            // When the response is rejected the save stops here and CompleteSaveAsync, and with it
            // the end-page action, is not reached.
            if (!await this.ProcessContactResponseAsync(contact, response))
            {
                return;
            }

            await this.CompleteSaveAsync(endPageAction, null);
        }
    }
}
