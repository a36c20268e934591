/*
 * Backs the contact-details step of a claim wizard. It holds the address, email, phone number,
 * phone type and invoice flag, and checks them with rules registered in the constructor. Each
 * setter also copies its value into the shared claim flow whenever that flow implements
 * IContactDetailsStep. LoadFromClaimFlow reads the flow's stored values back, and a ReadOnlyFlag
 * message refills address and email from the person's contact info on the main thread. Choosing
 * Home or Mobile fills the number from the membership session, other types read a stored
 * preference in the background, and numbers entered under Any save that preference again under a
 * lock shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Interface;
using Bravavel.Mobile.MyBravavel.Services.Analytics.Interface;
using Bravavel.Mobile.MyBravavel.Services.Services;
using Bravavel.Mobile.MyBravavel.Services.Services.Interface;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    /// <summary>
    /// Implements both step interfaces itself, but every read and write of step values goes through
    /// ClaimFlow, tested with a type pattern each time.
    /// </summary>
    public sealed class OshcClaimViewModel2 : WizardStepBase<OshcClaimViewModel2>, IContactDetailsStep, IClaimFlowStep
    {
        /// <summary>
        /// Both patterns are built on first use and shared by every instance.
        /// </summary>
        private static readonly Lazy<Regex> EmailRegex = new (() => new Regex(Constants.EmailRegex));

        private static readonly Lazy<Regex> NumberRegex = new (() => new Regex(Constants.NumberRegex));

        /// <summary>
        /// Static, so one lock covers every instance: the device preference read, the preference
        /// save and the edit-address navigation each hold it for their whole body.
        /// </summary>
        private static readonly AsyncLock ContactLock = new ();
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IStorageService> storageService;
        private readonly Lazy<IPersonContactInfo> personContactInfo;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IMainThreadDispatcher> mainThread;
        private readonly Lazy<IMessenger> messenger;

        private string _address;
        private string _emailAddress;
        private bool _hasInvoice;
        private PhoneNumber _phoneNumberType;
        private string _phoneContactNumber;
        private RelayCommand _editAddressCommand;
        /// <summary>
        /// Cancelling this stops a pending device-preference lookup from overwriting a number that
        /// was chosen or entered after the lookup started.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private long? _addressId;
        private bool _isAddressOverseas;

        public OshcClaimViewModel2(
            Lazy<IMembershipSession> membershipSession,
            Lazy<INavigationService> navigationService,
            Lazy<IPersonContactInfo> personContactInfo,
            Lazy<IStorageService> storageService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IMainThreadDispatcher> mainThread,
            Lazy<IMessenger> messenger)
            : base(analyticsService, claimFlowService)
        {
            this.membershipSession = membershipSession;
            this.navigationService = navigationService;
            this.storageService = storageService;
            this.personContactInfo = personContactInfo;
            this.analyticsService = analyticsService;
            this.mainThread = mainThread;
            this.messenger = messenger;

            // Fails when the address is blank or flagged overseas, so a filled-in overseas address
            // still shows the valid-address message.
            this.AddValidationRule(
                vm => vm.Address,
                vm => !string.IsNullOrWhiteSpace(vm.Address) && !this.IsAddressOverseas,
                AppResources.OshcClaimScreenValidAddressRequired);
            // A null email is tested as an empty string; otherwise the trimmed, lower-cased text
            // must match, so trailing spaces or capitals alone never fail it.
            this.AddValidationRule(
                vm => vm.EmailAddress,
                vm => OshcClaimViewModel2.EmailRegex.Value.IsMatch(string.IsNullOrEmpty(vm.EmailAddress) ? string.Empty : vm.EmailAddress.Trim().ToLowerInvariant()),
                AppResources.OshcClaimScreenValidEmailRequired);
            this.AddValidationRule(
                vm => vm.PhoneContactNumber,
                vm => OshcClaimViewModel2.NumberRegex.Value.IsMatch(string.IsNullOrEmpty(vm.PhoneContactNumber) ? string.Empty : vm.PhoneContactNumber.Trim()),
                AppResources.OshcClaimScreenValidPhoneRequired);
            // For any PhoneNumberType at most one of these three type rules runs its match,
            // because the other two pass on their first condition; with Home, only the landline
            // rule checks the number.
            this.AddValidationRule(
                vm => vm.PhoneContactNumber,
                vm => vm.PhoneNumberType != PhoneNumber.Mobile || vm.PhoneContactNumber.IsPhoneNumberMatch(vm.PhoneNumberType),
                AppResources.PhoneNumberInvalidMobile);
            this.AddValidationRule(
                vm => vm.PhoneContactNumber,
                vm => vm.PhoneNumberType != PhoneNumber.Home || vm.PhoneContactNumber.IsPhoneNumberMatch(vm.PhoneNumberType),
                AppResources.PhoneNumberInvalidLandLine);
            this.AddValidationRule(
                vm => vm.PhoneContactNumber,
                vm => vm.PhoneNumberType != PhoneNumber.Any || vm.PhoneContactNumber.IsPhoneNumberMatch(vm.PhoneNumberType),
                AppResources.PhoneNumberInvalidAny);
            // The step cannot pass validation until the invoice flag is true.
            this.AddValidationRule(
                vm => vm.HasInvoice,
                vm => vm.HasInvoice,
                AppResources.OshcClaimScreenValidMustHaveInvoice);
            // Paired with the Unregister in OnDeactivated; each message reloads address and email
            // from the person's contact info.
            this.messenger.Value.Register<ReadOnlyFlag>(this, this.ClaimViewModelChangedMessageReceived);
        }

        public RelayCommand EditAddressCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return this._editAddressCommand ??= new RelayCommand(this.EditAddressCommandTrigger);
            }
        }

        public long? AddressId
        {
            get { return this._addressId; }
            set { this._addressId = value; }
        }

        public bool IsAddressOverseas
        {
            get
            {
                return this._isAddressOverseas;
            }

            set
            {
                this._isAddressOverseas = value;
            }
        }

        public string Address
        {
            get
            {
                return this._address;
            }

            set
            {
                // Returns when the trimmed value equals the current one, so the flow is only
                // written on a real change.
                if (!this.SetProperty(ref this._address, value.TrimTrailingWhitespace()))
                {
                    return;
                }

                if (this.ClaimFlow is not IContactDetailsStep vm)
                {
                    return;
                }

                vm.Address = value;
                // AddressId is forwarded together with the address, which is why LoadFromClaimFlow
                // sets AddressId before Address.
                vm.AddressId = this.AddressId;
            }
        }

        public string EmailAddress
        {
            get
            {
                return this._emailAddress;
            }

            set
            {
                // Unlike Address, the flow is written even when the value has not changed.
                this.SetProperty(ref this._emailAddress, value.TrimTrailingWhitespace());
                if (this.ClaimFlow is IContactDetailsStep vm)
                {
                    vm.EmailAddress = value.TrimTrailingWhitespace();
                }
            }
        }

        public string PhoneContactNumber
        {
            get
            {
                return this._phoneContactNumber;
            }

            set
            {
                // On no change nothing else happens: no lookup is cancelled and no preference is
                // saved.
                if (!this.SetProperty(ref this._phoneContactNumber, value.TrimTrailingWhitespace()))
                {
                    return;
                }

                // Receives the untrimmed value, which it only tests for emptiness.
                this.HandleNumberChange(value);
                if (this.ClaimFlow is IContactDetailsStep vm)
                {
                    vm.PhoneContactNumber = value.TrimTrailingWhitespace();
                }
            }
        }

        public PhoneNumber PhoneNumberType
        {
            get
            {
                return this._phoneNumberType;
            }

            set
            {
                if (!this.SetProperty(ref this._phoneNumberType, value))
                {
                    return;
                }

                this.OnPropertyChanged(nameof(this.PhoneNumberType));
                // Home or Mobile replaces the number from the session; any other type starts the
                // background device-preference lookup.
                this.HandleNumberSelection(value);
                if (this.ClaimFlow is IContactDetailsStep vm)
                {
                    vm.PhoneNumberType = value;
                }
            }
        }

        public bool HasInvoice
        {
            get
            {
                return this._hasInvoice;
            }

            set
            {
                this.SetProperty(ref this._hasInvoice, value);
                if (this.ClaimFlow is IContactDetailsStep vm)
                {
                    vm.HasInvoice = value;
                }
            }
        }

        /// <summary>
        /// A new two-item list is built on every read.
        /// </summary>
        public IList<string> PhoneTypes => new List<string>
        {
            AppResources.OshcClaimScreenPhoneTypeMobile,
            AppResources.OshcClaimScreenPhoneTypeHome
        };

        /// <summary>
        /// Copies the flow's stored values into this view model; each setter used here writes its
        /// value straight back to the flow.
        /// </summary>
        public void LoadFromClaimFlow()
        {
            if (this.ClaimFlow is not IContactDetailsStep vm)
            {
                return;
            }

            // Fire-and-forget: queues the profile address and email reload through the main-thread
            // dispatcher.
            this.ClaimViewModelChangedMessageReceived(this, null);
            this.IsAddressOverseas = vm.IsAddressOverseas;
            // The setter only acts on a change; if the type is unchanged, the else branch below
            // still fills the number.
            this.PhoneNumberType = vm.PhoneNumberType;
            // An address already present here is kept; the flow's id and address only fill an
            // empty field, id first so the Address setter forwards the matching id.
            if (string.IsNullOrEmpty(this.Address))
            {
                this.AddressId = vm.AddressId;
                this.Address = vm.Address;
            }

            if (!string.IsNullOrEmpty(vm.PhoneContactNumber))
            {
                this.PhoneContactNumber = vm.PhoneContactNumber;
            }
            else
            {
                // With no stored number, the current type picks the source: session landline,
                // session mobile, or the device preference.
                this.HandleNumberSelection(this.PhoneNumberType);
            }

            this.EmailAddress = vm.EmailAddress;
            this.HasInvoice = vm.HasInvoice;
            // The id is taken from the flow even when the address above was kept.
            this.AddressId = vm.AddressId;
        }

        protected override void OnDeactivated()
        {
            // Stops message delivery once the step is no longer active.
            this.messenger.Value.Unregister<ReadOnlyFlag>(this);
            base.OnDeactivated();
        }

        /// <summary>
        /// Copies the profile postal address and overseas flag into the flow and this view model.
        /// An email already in the flow is kept; otherwise the primary email is used, then the
        /// alternate.
        /// </summary>
        private void LoadMyDetailsAddress()
        {
            if (this.ClaimFlow is IContactDetailsStep claimAddressViewModel)
            {
                claimAddressViewModel.Address = this.personContactInfo.Value.PostalAddress?.FormattedSingleLineAddress;
                claimAddressViewModel.IsAddressOverseas = this.personContactInfo.Value.PostalAddress?.IsOverseasAddress ?? false;
                if (string.IsNullOrEmpty(claimAddressViewModel.EmailAddress))
                {
                    claimAddressViewModel.EmailAddress = this.personContactInfo.Value.PrimaryEmail?.EmailAddress ?? this.personContactInfo.Value.AlternateEmail?.EmailAddress;
                    this.EmailAddress = claimAddressViewModel.EmailAddress;
                }
                else
                {
                    this.EmailAddress = claimAddressViewModel.EmailAddress;
                }
            }

            if (this.ClaimFlow is IPaymentMethodStep myPaymentTypeViewModel)
            {
                // A payment step gets the same postal address for sending a cheque.
                myPaymentTypeViewModel.ChequeSendToAddress = this.personContactInfo.Value.PostalAddress?.FormattedSingleLineAddress;
            }

            // Goes through the Address setter, so the flow is written again with the current
            // AddressId.
            this.Address = this.personContactInfo.Value.PostalAddress?.FormattedSingleLineAddress;
            if (string.IsNullOrEmpty(this.EmailAddress))
            {
                this.EmailAddress = this.personContactInfo.Value.PrimaryEmail?.EmailAddress ?? this.personContactInfo.Value.AlternateEmail?.EmailAddress;
            }

            this.IsAddressOverseas = this.personContactInfo.Value.PostalAddress?.IsOverseasAddress ?? false;
        }

        private void HandleNumberSelection(PhoneNumber phoneNumber)
        {
            if (phoneNumber is PhoneNumber.Home or PhoneNumber.Mobile)
            {
                if (phoneNumber == PhoneNumber.Home)
                {
                    // Each branch cancels any running lookup before assigning, so a late device
                    // result cannot replace the session number.
                    this._cancellationTokenSource?.Cancel();
                    this.PhoneContactNumber = this.membershipSession.Value.PreferredLandlineHomePhoneDetail;
                    return;
                }

                this._cancellationTokenSource?.Cancel();
                this.PhoneContactNumber = this.membershipSession.Value.PreferredMobilePhoneDetail;
                return;
            }

            this._cancellationTokenSource?.Cancel();
            this._cancellationTokenSource = new CancellationTokenSource();
            // The token goes both to Task.Run and to the lookup, so a cancel before start skips
            // the lookup and a later cancel stops it at its next check.
            _ = Task.Run(() => this.VerifyAndAssignContactNumberFromDevice(this._cancellationTokenSource.Token), this._cancellationTokenSource.Token);
        }

        private void HandleNumberChange(string phoneNumber)
        {
            // A non-empty number, typed or assigned, cancels a pending lookup; clearing the field
            // does not.
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                this._cancellationTokenSource?.Cancel();
            }

            if (this.PhoneNumberType == PhoneNumber.Any)
            {
                // Under Any, each change schedules a background save of which kind of number was
                // entered.
                Task.Run(this.SaveContactPreferenceAsync);
            }
        }

        private async Task VerifyAndAssignContactNumberFromDevice(CancellationToken cancellationToken)
        {
            // Checked before waiting on the lock and again after the read, because either wait can
            // outlast a newer selection.
            cancellationToken.ThrowIfCancellationRequested();
            using var result = await ContactLock.LockAsync();
            var phone = await Task.Run(() => this.storageService.Value.GetStringAsync(Constants.UserPreferenceType), cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            // The property write runs on the main thread because the setter raises change
            // notifications and writes to the flow.
            await this.mainThread.Value.InvokeOnMainThreadAsync(() => this.ApplyPreferredPhone(phone, cancellationToken));
        }

        private void ApplyPreferredPhone(string phone, CancellationToken cancellationToken)
        {
            // A cancellation here is caught and ignored, so a superseded lookup ends without
            // effect.
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                // No stored value falls back to the session mobile number. A value other than home
                // or mobile, in any case, leaves the number unchanged.
                if (string.IsNullOrWhiteSpace(phone))
                {
                    this.PhoneContactNumber = this.membershipSession.Value.PreferredMobilePhoneDetail;
                    return;
                }

                switch (phone.ToLower())
                {
                    case "home":
                        {
                            this.PhoneContactNumber = this.membershipSession.Value.PreferredLandlineHomePhoneDetail;
                            break;
                        }
                    case "mobile":
                        {
                            this.PhoneContactNumber = this.membershipSession.Value.PreferredMobilePhoneDetail;
                            break;
                        }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Runs when EditAddressCommand fires; the command does not wait for the navigation to
        /// finish.
        /// </summary>
        private async void EditAddressCommandTrigger()
        {
            await this.NavigateToMyDetailsContactScreen();
        }

        private async Task SaveContactPreferenceAsync()
        {
            using var result = await ContactLock.LockAsync();
            // The Home pattern is tested first, so a number matching both saves the first
            // preference, and a number matching neither saves nothing.
            if (this.PhoneContactNumber.IsPhoneNumberMatch(PhoneNumber.Home))
            {
                await this.storageService.Value.SaveStringAsync(
                    Constants.UserPreferenceType,
                    Constants.OshcClaimContactNumberPreference);
            }
            else if (this.PhoneContactNumber.IsPhoneNumberMatch(PhoneNumber.Mobile))
            {
                await this.storageService.Value.SaveStringAsync(
                    Constants.UserPreferenceType,
                    Constants.MyBravavelClaimContactNumberPreference);
            }
        }

        private async Task NavigateToMyDetailsContactScreen()
        {
            // Holding the lock makes navigation wait for any preference read or save in progress.
            using var result = await ContactLock.LockAsync();
            // Missing standard addresses fall back to an empty AddressDetails, and a missing
            // person id falls back to 0.
            var parameter = new ContactSelection<AddressDetails>
            {
                Contact = this.personContactInfo?.Value.StandardAddresses ?? new AddressDetails(),
                ContactPosition = Availability2.Available,
                PersonId = this.membershipSession.Value.Membership.LoggedInPersonId ?? 0,
                IsNavigatedFromManageContact = false,
            };

            this.navigationService.Value.NavigateTo(Constants.MyDetailsContactDetailScreen, parameter);
            this.analyticsService.Value.LogEvent(StringTable.Text118, null);
        }

        /// <summary>
        /// Ignores both arguments, which is why LoadFromClaimFlow can call it directly with a null
        /// message.
        /// </summary>
        private async void ClaimViewModelChangedMessageReceived(object recipient, ReadOnlyFlag message)
        {
            await this.mainThread.Value.InvokeOnMainThreadAsync(this.LoadMyDetailsAddress);
        }
    }
}
