namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Constants;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels;
    using CommunityToolkit.Mvvm.Input;
    using OshcResources = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources;

    /// <summary>
    /// Class AddressViewModel.
    /// </summary>
    public sealed class AddressViewModel : ViewModelBase2<AddressViewModel>, IClaimSubmission, IClaimFlowHost
    {
        /// <summary>
        /// Regex for email validation.
        /// </summary>
        private static readonly Lazy<Regex> EmailRegex = new Lazy<Regex>(() => new Regex(OshcValidationConstants.EmailRegex));

        /// <summary>
        /// Regex for mobile phone number validation
        /// </summary>
        private static readonly Lazy<Regex> MobileValidationRegex = new Lazy<Regex>(() => new Regex(OshcValidationConstants.MobileRegex));
        /// <summary>
        /// Static, so one lock is shared by every instance. It serializes opening address editing
        /// and saving the remembered phone type.
        /// </summary>
        private static readonly AsyncLockProvider ContactLock = new AsyncLockProvider();
        private readonly Lazy<MembershipService> memberService;
        private readonly Lazy<NavigationService> navigationService;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IContactDetails> claimFormService;
        private readonly Lazy<IAnalyticsTracker> trackingService;
        private readonly Lazy<IMainThreadDispatcher> viewPlatformService;
        private readonly Lazy<ISharedMessenger> sharedMessenger;
        private string address;
        private string emailAddress;
        private bool hasInvoice;
        private PhoneNumber phoneNumberType;
        private string phoneContactNumber;
        private RelayCommand editAddressCommand;
        private CancellationTokenSource searchCancellationToken;
        private long? addressId;
        private bool isAddressOverseas;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressViewModel"/> class.
        /// </summary>
        /// <param name="memberService">The member service object.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="claimFormService">The contact details object.</param>
        /// <param name="secureKeyStore">The datastore.</param>
        /// <param name="trackingService">The tracking service.</param>
        /// <param name="claimFlowContext">The claim flow context.</param>
        /// <param name="viewPlatformService">The main thread dispatcher.</param>
        /// <param name="sharedMessenger">the message bus reference</param>
        public AddressViewModel(
            Lazy<MembershipService> memberService,
            Lazy<NavigationService> navigationService,
            Lazy<IContactDetails> claimFormService,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IAnalyticsTracker> trackingService,
            Lazy<ClaimFlowContext> claimFlowContext,
            Lazy<IMainThreadDispatcher> viewPlatformService,
            Lazy<ISharedMessenger> sharedMessenger)
            : base(trackingService, claimFlowContext)
        {
            this.memberService = memberService;
            this.navigationService = navigationService;
            this.secureKeyStore = secureKeyStore;
            this.claimFormService = claimFormService;
            this.trackingService = trackingService;
            this.viewPlatformService = viewPlatformService;
            this.sharedMessenger = sharedMessenger;

            // Validation Rules for Address.
            this.AddValidationRule(user => user.Address, user => !string.IsNullOrWhiteSpace(user.Address) && !this.IsAddressOverseas, OshcResources.OshcClaimScreenValidAddressRequired);

            // Validation Rules for Email Address.
            this.AddValidationRule(user => user.EmailAddress, user => EmailRegex.Value.IsMatch(string.IsNullOrEmpty(user.EmailAddress) ? string.Empty : user.EmailAddress.Trim().ToLowerInvariant()), OshcResources.OshcClaimScreenValidEmailRequired);

            // Validation Rules for Mobile Contact Number. It could be mobile or for anyone
            this.AddValidationRule(user => user.PhoneContactNumber, user => MobileValidationRegex.Value.IsMatch(string.IsNullOrEmpty(user.PhoneContactNumber) ? string.Empty : user.PhoneContactNumber.Trim()), OshcResources.OshcClaimScreenValidPhoneRequired);

            // Each type-specific rule passes whenever another phone type is selected. That way
            // only the message for the selected type can show, e.g. with Home selected only the
            // landline message.
            this.AddValidationRule(user => user.PhoneContactNumber, user => this.PhoneNumberType != PhoneNumber.Mobile || this.PhoneContactNumber.IsValidPhoneNumber(this.PhoneNumberType), OshcResources.PhoneNumberInvalidMobile);
            this.AddValidationRule(user => user.PhoneContactNumber, user => this.PhoneNumberType != PhoneNumber.Home || this.PhoneContactNumber.IsValidPhoneNumber(this.PhoneNumberType), OshcResources.PhoneNumberInvalidLandLine);
            this.AddValidationRule(user => user.PhoneContactNumber, user => this.PhoneNumberType != PhoneNumber.Any || this.PhoneContactNumber.IsValidPhoneNumber(this.PhoneNumberType), OshcResources.PhoneNumberInvalidAny);

            // Validation Rules for Invoice.
            this.AddValidationRule(user => user.HasInvoice, user => user.HasInvoice, OshcResources.OshcClaimScreenValidMustHaveInvoice);

            // This pairs with the Unregister call in OnDeactivated. Until then, every
            // ContactChangedMessage refreshes the address from the contact service.
            this.sharedMessenger.Value.Register<ContactChangedMessage>(this, this.OnContactChanged);
        }

        /// <summary>
        /// Gets the edit address command.
        /// </summary>
        public RelayCommand EditAddressCommand
        {
            get
            {
                // Created on first read, then the same instance is returned.
                return this.editAddressCommand ??= new RelayCommand(this.ExecuteEditAddress);
            }
        }

        /// <summary>
        /// Gets or sets the address id from the contact response
        /// </summary>
        public long? AddressId
        {
            // This raises no change notification. The flow receives the value only through the
            // Address setter.
            get { return this.addressId; }
            set { this.addressId = value; }
        }

        /// <summary>
        /// Gets or sets the boolean value of the address is overseas.
        /// </summary>
        public bool IsAddressOverseas
        {
            // This raises no change notification, although the Address validation rule reads it.
            get { return this.isAddressOverseas; }
            set { this.isAddressOverseas = value; }
        }

        /// <summary>
        /// Gets or sets the Address Entered for claim submitter contact details.
        /// </summary>
        /// <value>
        /// The Address Entered for claim submitter contact details.
        /// </value>
        public string Address
        {
            get
            {
                return this.address;
            }

            set
            {
                // SetProperty returns false for an unchanged value, so the flow is written only on
                // a real change.
                if (!this.SetProperty(ref this.address, value.SafeTrimEnd()))
                {
                    return;
                }

                if (this.ClaimFlow is IClaimSubmission convertedFlow)
                {
                    convertedFlow.Address = value;
                    // The flow's AddressId is taken from AddressId as it stands when Address
                    // changes. Set AddressId first when both change.
                    convertedFlow.AddressId = this.AddressId;
                }
            }
        }

        /// <summary>
        /// Gets or sets the EmailAddress Entered for claim submitter contact details.
        /// </summary>
        /// <value>
        /// The EmailAddress Entered for claim submitter contact details.
        /// </value>
        public string EmailAddress
        {
            get
            {
                return this.emailAddress;
            }

            set
            {
                // Unlike Address and PhoneContactNumber, the flow is written even when the value
                // is unchanged.
                _ = this.SetProperty(ref this.emailAddress, value.SafeTrimEnd());

                if (this.ClaimFlow is IClaimSubmission convertedFlow)
                {
                    convertedFlow.EmailAddress = value.SafeTrimEnd();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Phone Number Entered for claim submitter contact details.
        /// </summary>
        /// <value>
        /// The Phone Number Entered for claim submitter contact details.
        /// </value>
        public string PhoneContactNumber
        {
            get
            {
                return this.phoneContactNumber;
            }

            set
            {
                if (!this.SetProperty(ref this.phoneContactNumber, value.SafeTrimEnd()))
                {
                    return;
                }

                // This runs before the flow is updated, and it gets the untrimmed value.
                this.HandlePhoneNumberRequest(value);

                if (this.ClaimFlow is IClaimSubmission convertedFlow)
                {
                    convertedFlow.PhoneContactNumber = value.SafeTrimEnd();
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the phone number set in the view model.
        /// </summary>
        public PhoneNumber PhoneNumberType
        {
            get
            {
                return this.phoneNumberType;
            }

            set
            {
                if (!this.SetProperty(ref this.phoneNumberType, value))
                {
                    return;
                }

                this.OnPropertyChanged(nameof(this.PhoneNumberType));

                // The switch may set PhoneContactNumber, which writes the number to the flow
                // before the new type is written below.
                this.HandlePhoneSwitchRequest(value);

                if (this.ClaimFlow is IClaimSubmission convertedFoo)
                {
                    convertedFoo.PhoneNumberType = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Invoice to be submitted with claim.
        /// </summary>
        /// <value>
        /// The invoice status.
        /// </value>
        public bool HasInvoice
        {
            get { return this.hasInvoice; }
            set
            {
                _ = this.SetProperty(ref this.hasInvoice, value);

                if (this.ClaimFlow is IClaimSubmission convertedFlow)
                {
                    convertedFlow.HasInvoice = value;
                }
            }
        }

        /// <summary>
        /// A new list is built on every read. Mobile always comes before Home.
        /// </summary>
        public IList<string> PhoneTypes => new List<string>
        {
            OshcResources.OshcClaimScreenPhoneTypeMobile,
            OshcResources.OshcClaimScreenPhoneTypeHome
        };

        /// <summary>
        /// Method to load the values from the client object of the flow and set it to the properties of the view model.
        /// </summary>
        public void LoadFromClaimFlow()
        {
            if (this.ClaimFlow is IClaimSubmission flow)
            {
                // The message argument is unused, so null is accepted. The handler is async void
                // and not awaited, so the address refresh may finish after the rest of this method
                // has run.
                this.OnContactChanged(this, null);
                this.IsAddressOverseas = flow.IsAddressOverseas;

                // The type switch runs only if the type differs from the current one. It can
                // replace the phone number with one from the member's records.
                this.PhoneNumberType = flow.PhoneNumberType;

                if (string.IsNullOrEmpty(this.Address))
                {
                    this.AddressId = flow.AddressId;
                    this.Address = flow.Address;
                }

                if (!string.IsNullOrEmpty(flow.PhoneContactNumber))
                {
                    // A stored number takes precedence over the one the type switch picked.
                    this.PhoneContactNumber = flow.PhoneContactNumber;
                }
                else
                {
                    // If no phone number then HandlePhoneNumberRequest won't be hit when PhoneNumberType is set above
                    this.HandlePhoneSwitchRequest(this.PhoneNumberType);
                }

                this.EmailAddress = flow.EmailAddress;
                this.AddressId = flow.AddressId;
                this.HasInvoice = flow.HasInvoice;
                return;
            }
        }

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            this.sharedMessenger.Value.Unregister<ContactChangedMessage>(this);
            base.OnDeactivated();
        }

        /// <summary>
        /// Method to navigate to the contact details page for editing the address.
        /// </summary>
        /// <returns>Task type of method</returns>
        private async Task UpdateAddress()
        {
            // Only the navigation and the analytics event run under the lock. A second tap waits
            // and then navigates again.
            using (await ContactLock.LockAsync())
            {
                var navigationState = new ContactNavigationState<StandardAddressSet>
                {
                    Contact = this.claimFormService?.Value.StandardAddresses ?? new StandardAddressSet(),
                    ContactPosition = PaymentMode.Option1,
                    PersonId = this.memberService.Value.Membership.LoggedInPersonId.GetValueOrDefault(),
                    IsNavigatedFromManageContact = false,
                };

                this.navigationService.Value.NavigateTo("EditContactDetailsPage", navigationState);
                // The event is logged after navigation is requested, while the lock is still held.
                this.trackingService.Value.LogEvent(AnalyticsEvents.EditAddressTapped, null, false, false, null);
            }
        }

        /// <summary>
        /// Method to store the type of the phone number entered by the user.
        /// </summary>
        /// <returns>Task type of method</returns>
        private async Task SaveLastStoredPhoneTypeAsync()
        {
            using (await ContactLock.LockAsync())
            {
                // Home is tested first, so a number valid as both types is remembered as Home. A
                // number valid as neither leaves the stored type as it was.
                if (this.PhoneContactNumber.IsValidPhoneNumber(PhoneNumber.Home))
                {
                    await this.secureKeyStore.Value.SaveStringAsync(SecureKeyName.LastStoredPhoneNumber, PhoneNumber.Home.ToString());
                }
                else if (this.PhoneContactNumber.IsValidPhoneNumber(PhoneNumber.Mobile))
                {
                    await this.secureKeyStore.Value.SaveStringAsync(SecureKeyName.LastStoredPhoneNumber, PhoneNumber.Mobile.ToString());
                }
            }
        }

        /// <summary>
        /// Handle Phone Number Input by the user
        /// </summary>
        /// <param name="value">The Number Value</param>
        private void HandlePhoneNumberRequest(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Cancels a pending stored-type load so it cannot refill a field the user has just
                // cleared.
                this.searchCancellationToken?.Cancel();
            }

            // Remember the kind of number entered when any phone type is allowed
            if (this.PhoneNumberType == PhoneNumber.Any)
            {
                // This runs on the thread pool and is not awaited, so failures are not observed.
                // It reads PhoneContactNumber when it runs, not the value passed in.
                _ = Task.Run(this.SaveLastStoredPhoneTypeAsync);
            }
        }

        /// <summary>
        /// Method to handle the logic for switching the phone when the selected phone type is changed.
        /// </summary>
        /// <param name="phoneNumber">the phone number type to set the preferred phone number to.</param>
        private void HandlePhoneSwitchRequest(PhoneNumber phoneNumber)
        {
            // Handle the logic for saving personal phone number or work phone number.
            if (phoneNumber != PhoneNumber.Any)
            {
                // it has to be home or mobile.
                if (phoneNumber == PhoneNumber.Home)
                {
                    // Cancels any pending Any-type load so it cannot overwrite the number chosen
                    // here.
                    this.searchCancellationToken?.Cancel();
                    this.PhoneContactNumber = this.memberService.Value.PreferredLandlineHomePhoneDetail;
                }
                else
                {
                    this.searchCancellationToken?.Cancel();
                    this.PhoneContactNumber = this.memberService.Value.PreferredMobilePhoneDetail;
                }
            }
            else
            {
                // reset cancellation token, start new load request.
                this.searchCancellationToken?.Cancel();
                // Each Any-type request gets its own source, and the previous one is cancelled
                // first. Only the latest request may write the number.
                this.searchCancellationToken = new CancellationTokenSource();
                _ = Task.Run(() => this.LoadPhoneNumbersAsync(this.searchCancellationToken.Token));
            }
        }

        /// <summary>
        /// Method to open the editing of the address of the member.
        /// </summary>
        private async void ExecuteEditAddress()
        {
            // Async void: an exception from UpdateAddress is raised on the caller's context
            // instead of being returned.
            await this.UpdateAddress();
        }

        /// <summary>
        /// Handles the contact changed message by updating the address on the main thread.
        /// </summary>
        /// <param name="recipient">The recipient of the message.</param>
        /// <param name="message">The message.</param>
        private async void OnContactChanged(object recipient, ContactChangedMessage message)
        {
            // The message may arrive on any thread. The updated properties raise change
            // notifications, so they are set on the main thread.
            await this.viewPlatformService.Value.InvokeOnMainThreadAsync(this.UpdateLocalAddress);
        }

        /// <summary>
        /// Method to set the address values if they are specified by the standard address response.
        /// </summary>
        private void UpdateLocalAddress()
        {
            if (this.ClaimFlow is IClaimSubmission currentFlow)
            {
                // Address and the overseas flag always follow the contact service. A missing
                // postal address sets Address to null and the flag to false.
                this.Address = this.claimFormService.Value.PostalAddress?.FormattedSingleLineAddress;
                this.IsAddressOverseas = this.claimFormService.Value.PostalAddress?.IsOverseasAddress ?? false;

                // Load the contact info from the standard address object if respective values are empty.
                this.EmailAddress = string.IsNullOrEmpty(currentFlow.EmailAddress) ? this.claimFormService.Value.PrimaryEmail?.EmailAddress ?? this.claimFormService.Value.AlternateEmail?.EmailAddress : currentFlow.EmailAddress;
                return;
            }

            // This path runs only when the flow is not an IClaimSubmission. A cheque claim also
            // takes the postal address as its cheque destination.
            if (this.ClaimFlow is IChequeClaim singleInvoice)
            {
                singleInvoice.ChequeSendToAddress = this.claimFormService.Value.PostalAddress?.FormattedSingleLineAddress;
            }

            // Email is filled only when empty, preferring the primary e-mail, then the alternate.
            // A null from both leaves EmailAddress null.
            this.Address = this.claimFormService.Value.PostalAddress?.FormattedSingleLineAddress;
            this.EmailAddress = string.IsNullOrEmpty(this.EmailAddress) ? this.claimFormService.Value.PrimaryEmail?.EmailAddress ?? this.claimFormService.Value.AlternateEmail?.EmailAddress : this.EmailAddress;
            this.IsAddressOverseas = this.claimFormService.Value.PostalAddress?.IsOverseasAddress ?? false;
        }

        /// <summary>
        /// Method used to load the phone numbers
        /// </summary>
        /// <param name="token">updated token to abort the async request</param>
        /// <returns>Task type of method</returns>
        private async Task LoadPhoneNumbersAsync(CancellationToken token)
        {
            // The stored type is read off the main thread. Cancellation is checked before this
            // read and again on the main thread, so a superseded request never writes the number.
            string value = await Task.Run(
                async () =>
                   {
                       token.ThrowIfCancellationRequested();
                       return await this.secureKeyStore.Value.GetStringAsync(SecureKeyName.LastStoredPhoneNumber);
                   })
                   .ConfigureAwait(false);

            await this.viewPlatformService.Value.InvokeOnMainThreadAsync(() =>
            {
                // A cancelled request ends with OperationCanceledException. The caller discards
                // the task, so nothing observes it.
                token.ThrowIfCancellationRequested();
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.PhoneContactNumber = this.memberService.Value.PreferredMobilePhoneDetail;
                    return;
                }

                // The check ignores case against the enum names. Work and Home both map to the
                // landline number. An empty or unrecognized stored value falls back to the mobile
                // number.
                string phoneType = value.ToLower();
                if (phoneType == PhoneNumber.Mobile.ToString().ToLower())
                {
                    this.PhoneContactNumber = this.memberService.Value.PreferredMobilePhoneDetail;
                    return;
                }

                if (phoneType == PhoneNumber.Work.ToString().ToLower() || phoneType == PhoneNumber.Home.ToString().ToLower())
                {
                    this.PhoneContactNumber = this.memberService.Value.PreferredLandlineHomePhoneDetail;
                    return;
                }

                this.PhoneContactNumber = this.memberService.Value.PreferredMobilePhoneDetail;
            }).ConfigureAwait(false);
        }
    }
}
