/*
 * View model for editing one of a member's two addresses, the postal or the residential one,
 * chosen by the navigation state's ContactPosition, with an option to mark the residential address
 * as the same as the postal one. LoadContact keeps the full address set and hands the selected
 * address to the base class. On save, the edited fields are copied into a new address object and
 * placed into the set. The whole set is then sent through the contact API, and the returned
 * contact ids and confirmation are applied. After a successful save, OnAfterSaveAsync publishes
 * the saved set to the shared address store.
 */
using System;
using System.Threading.Tasks;

using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;

using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// ResidentialAddressViewModel
    /// </summary>
    public sealed class ResidentialAddressViewModel : AddressViewModelBase
    {
        /// <summary>
        /// The settings address residential tag
        /// </summary>
        public const string ResidentialSettingsKey = "settings.address.residential";

        /// <summary>
        /// The settings address residential claim tag
        /// </summary>
        public const string ResidentialClaimSettingsKey = "settings.address.residential.claim";

        /// <summary>
        /// The store addresses
        /// </summary>
        private readonly Lazy<IContactDetails> storeAddresses;

        /// <summary>
        /// The analytics service
        /// </summary>
        private readonly Lazy<IAnalyticsTracker> analyticsService;

        /// <summary>
        /// The main thread dispatcher
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// The address set as loaded, replaced by the submitted set after each successful save;
        /// IsDirty compares against its flag.
        /// </summary>
        private StandardAddressSet contactAddresses;
        /// <summary>
        /// Assigned only by PostInitData, so it stays null unless the residential position
        /// (Option2) was loaded; the copy from postal is a no-op while it is null.
        /// </summary>
        private PostalAddress2 postalAddress;
        private bool isResidentialSameAsPostal;
        /// <summary>
        /// Starts true; LoadContact sets it false for Option1 and PostInitData recomputes it for
        /// Option2, so any other position keeps the current value.
        /// </summary>
        private bool canCopyFromPostal = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResidentialAddressViewModel"/> class.
        /// </summary>
        /// <param name="contactApi">The contact API.</param>
        /// <param name="storeAddresses">The store addresses.</param>
        /// <param name="popups">The popups.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="membershipService">The membership service.</param>
        /// <param name="analyticsService">The analytics service.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        public ResidentialAddressViewModel(
            Lazy<IContactApi> contactApi,
            Lazy<IContactDetails> storeAddresses,
            Lazy<IExtendedDialogService> popups,
            Lazy<ILoggingService> logger,
            Lazy<MembershipService> membershipService,
            Lazy<IAnalyticsTracker> analyticsService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
            : base(contactApi, popups, logger, membershipService, analyticsService, mainThreadDispatcher)
        {
            // These references are also passed to the base constructor; storeAddresses is used
            // only by this class, in OnAfterSaveAsync.
            this.storeAddresses = storeAddresses;
            this.analyticsService = analyticsService;
            this.mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Gets or sets a value indicating whether is residential same as the postal.
        /// </summary>
        public bool IsResidentialSameAsPostal
        {
            get
            {
                return isResidentialSameAsPostal;
            }

            set
            {
                // SetProperty returns false when the value is unchanged, so re-setting the same
                // value neither notifies nor copies the postal fields again.
                if (!SetProperty(ref isResidentialSameAsPostal, value))
                {
                    return;
                }

                OnPropertyChanged(nameof(IsResidentialSameAsPostal));

                // Turning the option off leaves the copied fields as they are; only turning it on
                // copies the postal address into the editable fields.
                if (!value)
                {
                    return;
                }

                UpdateAddressesFromLocatorType();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance [can copy from postal].
        /// </summary>
        public bool CanCopyFromPostal
        {
            get
            {
                return canCopyFromPostal;
            }

            private set
            {
                SetProperty(ref canCopyFromPostal, value);
            }
        }

        /// <inheritdoc/>
        public override bool IsDirty
        {
            get
            {
                // With no loaded set the baseline is false, so switching the option on for a new
                // contact alone makes the view model dirty.
                var isDirty = (contactAddresses?.IsResidentialSameAsPostal ?? false) != IsResidentialSameAsPostal;
                return isDirty || base.IsDirty;
            }
        }

        /// <inheritdoc/>
        public override bool CanDelete
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the addresses of the contact.
        /// </summary>
        /// <param name="module">The navigation state.</param>
        public void LoadContact(ContactNavigationState<StandardAddressSet> module)
        {
            contactAddresses = module.Contact;
            // The setter copies from postal here only if postalAddress is already set; on a fresh
            // instance it is still null, which is why the copy is repeated below.
            IsResidentialSameAsPostal = contactAddresses?.IsResidentialSameAsPostal == true;

            if (module.ContactPosition == PaymentMode.Option1)
            {
                CanCopyFromPostal = false;
            }

            // For Option1 the postal address is edited; for every other position the residential
            // one is.
            base.InitData(new ContactNavigationState<PostalAddress2>()
            {
                Contact = module.ContactPosition == PaymentMode.Option1 ? contactAddresses?.Postal : contactAddresses?.Residential,
                ContactPosition = module.ContactPosition,
                PersonId = module.PersonId
            });

            // Only the residential position loads the postal address for copying and checks
            // whether it can be copied.
            if (module.ContactPosition != PaymentMode.Option2)
            {
                return;
            }

            PostInitData();

            // The copy runs after PostInitData because it reads postalAddress, which PostInitData
            // has just assigned.
            if (contactAddresses?.IsResidentialSameAsPostal == true)
            {
                UpdateAddressesFromLocatorType();
            }
        }

        /// <summary>
        /// Adds the validation rules for the state and the post code.
        /// </summary>
        public void RegisterStatePostCodeRules()
        {
            AddValidationFor(x => x.State);
            AddValidationFor(x => x.PostCode);
        }

        /// <summary>
        /// Validates when the residential address is not verified.
        /// </summary>
        public void ValidateResidentialVerified()
        {
            // Validation runs only when copying from postal is allowed and the stored residential
            // address exists but is not verified.
            if (CanCopyFromPostal && contactAddresses.Residential != null && !contactAddresses.Residential.IsVerified)
            {
                Validate();
            }
        }

        /// <summary>
        /// Logs the address analytics event.
        /// </summary>
        public void LogAddressEvent()
        {
            analyticsService.Value.LogEvent(AnalyticsEvents.ManageMyDetailsSaveAddressDetails);
        }

        /// <inheritdoc/>
        protected override async Task<bool> CheckDuplicateAsync()
        {
            // No duplicate check is made here; every save passes this step.
            return await Task.FromResult(false);
        }

        /// <inheritdoc/>
        protected async override Task<bool> DoPreSaveCheckAsync()
        {
            // No prompt is shown, and saving goes ahead, when there is no membership, when it
            // covers at most one person (a missing list counts as zero), or when the member lacks
            // contributor or partner online authority. Otherwise the save goes ahead or stops
            // according to the result of the inferred-address warning dialog.
            if (MembershipService.Value.Membership == null
                || (MembershipService.Value.Membership.PersonsCovered?.Length ?? 0) <= 1
                || !MembershipService.Value.IsContributorOrPartnerWithOnlineAuthority)
            {
                return true;
            }

            return await Popups.Value.ShowMessage(
                AppResources.InferredAddressWarningMessage,
                AppResources.InferredAddressWarningTitle,
                AppResources.ContinueButton,
                AppResources.CancelButton);
        }

        /// <inheritdoc/>
        protected override async Task OnSaveAsync(Action result)
        {
            // When a set was loaded it is updated in place rather than copied, so its edits are
            // visible through contactAddresses before the API call finishes.
            var newContact = contactAddresses ?? new StandardAddressSet();

            // The locator is chosen in order. If the option is on, it is
            // ResidentialPostalAddressSame. If not, Option1 gives PO and any other position gives
            // PA. For example, Option2 with the option off yields PA.
            var locator = IsResidentialSameAsPostal ? LocatorType.ResidentialPostalAddressSame : ContactPosition != PaymentMode.Option1 ? LocatorType.PA : LocatorType.PO;

            // The country is fixed before it is copied into the address, matching
            // IsOverseasAddress being set to false below.
            CountryCode = Constants.AU;

            // The copy keeps the existing address's other data, such as its contact id, while the
            // edited fields below overwrite the rest.
            var postcode = Contact is null ? new PostalAddress2() : new PostalAddress2(Contact);

            postcode.PostCode = PostCode;
            postcode.State = State;
            // Suburb and address lines are stored in Pascal case; state and postcode are stored
            // exactly as entered.
            postcode.Suburb = StringExtensions2.ToPascalCase(Suburb, false);
            postcode.AddressLine1 = StringExtensions2.ToPascalCase(AddressLine1, false);
            postcode.AddressLine2 = StringExtensions2.ToPascalCase(AddressLine2, false);
            postcode.AddressLine3 = StringExtensions2.ToPascalCase(AddressLine3, false);
            postcode.CountryCode = CountryCode;
            postcode.IsVerified = true;
            postcode.LocatorType = locator;
            postcode.IsCleared = false;
            postcode.IsUnknown = false;
            postcode.IsValid = true;
            postcode.IsInferred = false;
            postcode.IsOverseasAddress = false;
            postcode.ContactType = PersonContactType.Post;

            if (ContactPosition == PaymentMode.Option1)
            {
                newContact.Postal = postcode;
            }
            else
            {
                newContact.Residential = postcode;
            }

            PrepareSave();

            newContact.IsResidentialSameAsPostal = IsResidentialSameAsPostal;

            // When the option is on, only the postal address is sent: the residential entry is
            // dropped and the postal one carries the same-as-postal locator.
            if (IsResidentialSameAsPostal)
            {
                newContact.Residential = null;
                newContact.Postal.LocatorType = LocatorType.ResidentialPostalAddressSame;
            }

            await SaveAddresses(newContact, result);
        }

        /// <inheritdoc/>
        protected override Task OnAfterSaveAsync()
        {
            storeAddresses.Value.StandardAddresses = contactAddresses;
            storeAddresses.Value.ResidentialAddress = contactAddresses.Residential;
            storeAddresses.Value.PostalAddress = contactAddresses.Postal;

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        protected override async Task OnDeleteAsync(Action result)
        {
            // Marking the address cleared before saving sends it as cleared. SaveAddresses then
            // sees the flag and takes the clear-dates path.
            Contact.IsCleared = true;
            PrepareDelete();

            await SaveAddresses(contactAddresses, result);
        }

        /// <inheritdoc/>
        protected override void AddAddressLine1ValidationRules()
        {
            // Call base to ensure base rules are applied
            base.AddAddressLine1ValidationRules();

            AddValidationFor(x => x.AddressLine1, x => ContactPosition != PaymentMode.Option2 || string.IsNullOrEmpty(x.AddressLine1) || !AddressRules.IsPOBox(x.AddressLine1), AppResources.POBoxErrorMessage);
        }

        /// <inheritdoc/>
        protected override void AddAddressLine2ValidationRules()
        {
            // Call base to ensure base rules are applied
            base.AddAddressLine2ValidationRules();

            AddValidationFor(x => x.AddressLine2, x => ContactPosition != PaymentMode.Option2 || string.IsNullOrEmpty(x.AddressLine2) || !AddressRules.IsPOBox(x.AddressLine2), AppResources.POBoxErrorMessage);
        }

        /// <inheritdoc/>
        protected override void AddAddressLine3ValidationRules()
        {
            // Call base to ensure base rules are applied
            base.AddAddressLine3ValidationRules();

            AddValidationFor(x => x.AddressLine3, x => ContactPosition != PaymentMode.Option2 || string.IsNullOrEmpty(x.AddressLine3) || !AddressRules.IsPOBox(x.AddressLine3), AppResources.POBoxErrorMessage);
        }

        private async Task SaveAddresses(StandardAddressSet newContact, Action result)
        {
            // The full set is always submitted, whichever single address was edited.
            var updatedContact = await ContactApi.Value.ChangeAddressesByPersonidAndAddressesAsync(PersonId, newContact, System.Threading.CancellationToken.None);

            OfflineConfirmationDetails confirmation;

            // The confirmation comes from the address the server returns for the edited position;
            // when residential matches postal, only postal was sent, so postal is used.
            if (newContact.IsResidentialSameAsPostal)
            {
                confirmation = updatedContact?.Postal;
            }
            else
            {
                if (ContactPosition == PaymentMode.Option1)
                {
                    confirmation = updatedContact?.Postal;
                }
                else
                {
                    confirmation = updatedContact?.Residential;
                }
            }

            var resultCheck = await SetAddresses(ContactPosition == PaymentMode.Option1 ? newContact.Postal : newContact.Residential, confirmation);

            // When SetAddresses reports failure, the ids, the stored set and the completion
            // callback are all skipped, so the page stays open with its previous baseline.
            if (!resultCheck)
            {
                return;
            }

            // Contact ids from the server response are written back so later saves update the same
            // records; a null response leaves them null.
            if (newContact.Residential != null)
            {
                newContact.Residential.ContactId = updatedContact?.Residential?.ContactId;
            }

            if (newContact.Postal != null)
            {
                newContact.Postal.ContactId = updatedContact?.Postal?.ContactId;
            }

            // OnAfterSaveAsync and IsDirty read the set stored here, so it must be assigned before
            // the result callbacks run.
            contactAddresses = newContact;

            if (Contact != null && Contact.IsCleared)
            {
                await ClearContactDatesAndPopAndSaveResult(result, confirmation?.OfflineConfirmation);
            }
            else
            {
                await PopServiceAndSaveResult(result, confirmation?.OfflineConfirmation);
            }
        }

        private void PostInitData()
        {
            postalAddress = contactAddresses?.Postal;
            // Copying is allowed only when a postal address exists and AddressRules accepts it as
            // valid.
            CanCopyFromPostal = postalAddress != null && AddressRules.IsValidAddress(postalAddress);
        }

        private void UpdateAddressesFromLocatorType()
        {
            if (postalAddress == null)
            {
                return;
            }

            // Only the six editable fields are copied; the country code and verification flags are
            // set separately at save time.
            AddressLine1 = postalAddress.AddressLine1;
            AddressLine2 = postalAddress.AddressLine2;
            AddressLine3 = postalAddress.AddressLine3;
            Suburb = postalAddress.Suburb;
            State = postalAddress.State;
            PostCode = postalAddress.PostCode;
        }
    }
}
