/*
 * Shows and edits the signed-in person's contact details: email addresses, phones, addresses, SMS
 * opt-in and a member list. The constructor starts InitialiseAsync in the background. It fills the
 * member list on the main thread, copies data from the injected contact info into bindable
 * properties through RefreshContactDetails, and then subscribes to three messenger message types
 * that later refresh contact data or clear and reload members. Each email slot is edited through
 * its own RegisterEmailViewModel, created when data arrives or when the user adds one. Phones and
 * addresses are edited on other screens, reached through navigation commands that receive clones.
 * OnDeactivated removes the subscriptions.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Droid.BravavelApp.Constants;

namespace App.Claims
{
    /// <summary>
    /// Contact details view model for the contact details screen.
    /// </summary>
    public sealed class ContactSettingsViewModel : ValidatableModel<ContactSettingsViewModel>, ISelectableMembers, INotifyPropertyChanged
    {
        /// <summary>
        /// The sub section id.
        /// </summary>
        public const string ContactsSettingsKey = "settings.contacts";

        /// <summary>
        /// Every dependency is held as a Lazy, so a service is resolved only on its first .Value
        /// access; the same Lazy instances are passed on to each RegisterEmailViewModel this class
        /// creates.
        /// </summary>
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IExceptionLogger> errorFactoryManager;
        private readonly Lazy<IPersonContactInfo> contactInfo;
        private readonly Lazy<IMembershipSession> sessionManager;
        private readonly Lazy<IContactApi> apiService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IUserFeedbackService> dialogManager;
        private readonly Lazy<IAccountManagementService> onlineAuthService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IMessenger> messenger;

        /// <summary>
        /// RefreshContactDetails writes this backing field directly, so loading server data does
        /// not go through the property setter and does not trigger an update call.
        /// </summary>
        private bool smsNotificationsEnabled;
        private string primaryEmail;
        private string alternateEmail;

        private bool hasNoEmail;
        private bool hasNoPhone;
        private bool hasNoAddress;

        private bool hasEmailAction;
        private bool hasAddressAction;
        private bool hasPhoneAction;

        private PhoneNumber2 mobilePhone;
        private PhoneNumber2 homePhone;
        private PhoneNumber2 alternatePhone;

        private Address3 postalAddress;
        private Address3 residentialAddress;
        private Address3 alternateAddress;

        private bool hasOnlineAuthority;
        private bool showAuthorityMessage;

        /// <summary>
        /// There is one child view model per email slot. The primary one stays null while there is
        /// no primary address, and the PrimaryEmail setter or AddNewPrimaryEmail creates it on
        /// demand.
        /// </summary>
        private RegisterEmailViewModel? primaryEmailViewModel;
        private RegisterEmailViewModel? alternateEmailViewModel;

        private PersonDetails selectedPerson;

        private bool emailHasChanged;

        private bool mobilePhoneNumberHasChanged;

        /// <summary>
        /// These are baselines captured by CheckUpdatedItems from the first non-null values it
        /// sees; later refreshes compare against them to set EmailHasChanged and
        /// MobilePhoneNumberHasChanged.
        /// </summary>
        private string initialPrimaryEmailValue;
        private PhoneNumber2 initialMobilePhone;
        /// <summary>
        /// Exposed as Members. HasMembershipForFamily replaces its content with the logged-in
        /// person on the main thread, and ResetMembers empties it.
        /// </summary>
        private readonly ObservableCollection<PersonDetails> membersList = new ObservableCollection<PersonDetails>();
        /// <summary>
        /// Each command is built on the first read of its property, and the same instance is
        /// returned on every later read.
        /// </summary>
        private RelayCommand? backCommand;
        private RelayCommand<Availability2>? onPhoneNavigationCommand;
        private RelayCommand<Availability2>? onAddressNavigationCommand;
        private RelayCommand<Action>? addNewEmailCommand;
        private RelayCommand? inlineDeleteAlternateEmailCommand;
        private RelayCommand? onAlternateEmailDeleteDialogCommand;
        /// <summary>
        /// This is the handler the view attaches to PrimaryEmailViewModel.ValidationChanged. It is
        /// kept here so the PrimaryEmailViewModel setter can attach it to a newly assigned view
        /// model, and so Dispose can detach it.
        /// </summary>
        private EventHandler<PromptEventArgs>? emailFieldValidation;
        private RelayCommand<bool>? updateSignInEmailCommand;
        private RelayCommand<bool>? updateSignInMobileCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactSettingsViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">
        /// The navigation service.
        /// </param>
        /// <param name="contactInfo">
        /// The person contact info.
        /// </param>
        /// <param name="sessionManager">
        /// The membership session.
        /// </param>
        /// <param name="contactApi">
        /// The contact api service.
        /// </param>
        /// <param name="dialogManager">
        /// The user feedback service.
        /// </param>
        /// <param name="errorFactoryManager">
        /// The exception logger.
        /// </param>
        /// <param name="analyticsService">
        /// The analytics service.
        /// </param>
        /// <param name="mainThreadDispatcher">
        /// The main thread dispatcher.
        /// </param>
        /// <param name="onlineAuthService">
        /// The online auth service.
        /// </param>
        /// <param name="messenger">
        /// The messenger.
        /// </param>
        public ContactSettingsViewModel(
            Lazy<INavigationService> navigationService,
            Lazy<IPersonContactInfo> contactInfo,
            Lazy<IMembershipSession> sessionManager,
            Lazy<IContactApi> contactApi,
            Lazy<IUserFeedbackService> dialogManager,
            Lazy<IExceptionLogger> errorFactoryManager,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IAccountManagementService> onlineAuthService,
            Lazy<IMessenger> messenger)
        {
            this.navigationService = navigationService;
            this.contactInfo = contactInfo;
            this.sessionManager = sessionManager;
            this.apiService = contactApi;
            this.dialogManager = dialogManager;
            this.errorFactoryManager = errorFactoryManager;
            this.analyticsService = analyticsService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.onlineAuthService = onlineAuthService;
            this.messenger = messenger;

            // The load is started without awaiting, so the constructor returns before any contact
            // data or members are present. InitialiseAsync logs its own exceptions and dismisses
            // the wait indicator in its finally block.
            Task.Run(this.InitialiseAsync);
        }

        /// <summary>
        /// Gets or sets a value indicating whether SMS notifications are enabled.
        /// </summary>
        public bool SmsNotificationsEnabled
        {
            get => this.smsNotificationsEnabled;
            set
            {
                // SetProperty returns false for an unchanged value, so setting the same value
                // again sends no update. A real change starts UpdateSmsSettingAsync on a pool
                // thread without awaiting it, so the setter returns at once.
                if (this.SetProperty(ref this.smsNotificationsEnabled, value))
                {
                    Task.Run(() => this.UpdateSmsSettingAsync(value));
                }
            }
        }

        /// <summary>
        /// Gets the primary email view model.
        /// </summary>
        public RegisterEmailViewModel? PrimaryEmailViewModel
        {
            get => this.primaryEmailViewModel;
            private set
            {
                // Only a change of instance continues past this check. The current validation
                // handler, if any, is then attached to the new view model; assigning null skips
                // the attachment.
                if (!this.SetProperty(ref this.primaryEmailViewModel, value))
                {
                    return;
                }

                if (this.EmailFieldValidation != null && this.PrimaryEmailViewModel != null)
                {
                    this.PrimaryEmailViewModel.ValidationChanged += this.EmailFieldValidation;
                }
            }
        }

        /// <summary>
        /// Gets the alternate email view model.
        /// </summary>
        public RegisterEmailViewModel? AlternateEmailViewModel
        {
            get => this.alternateEmailViewModel;
            private set => this.SetProperty(ref this.alternateEmailViewModel, value);
        }

        public EventHandler<PromptEventArgs>? EmailFieldValidation
        {
            get => this.emailFieldValidation;
            set
            {
                // The getter still returns the previous handler here, because the backing field is
                // only updated by SetProperty below; this is what lets the null case detach the
                // old handler. A non-null value is attached to the existing primary view model.
                if (this.PrimaryEmailViewModel != null)
                {
                    if (value != null)
                    {
                        this.PrimaryEmailViewModel.ValidationChanged += value;
                    }
                    else
                    {
                        this.PrimaryEmailViewModel.ValidationChanged -= this.EmailFieldValidation;
                    }
                }

                this.SetProperty(ref this.emailFieldValidation, value);
            }
        }

        /// <summary>
        /// Gets or sets the primary email.
        /// </summary>
        public string PrimaryEmail
        {
            get => this.primaryEmail;

            set
            {
                // An unchanged value returns early, so the child view model's address and
                // validation are left untouched.
                if (!this.SetProperty(ref this.primaryEmail, value))
                {
                    return;
                }

                // A primary view model is only created for a non-empty value; setting null or an
                // empty string while none exists just stores the value. When RefreshContactDetails
                // assigns the view model first, this branch is skipped and no second instance is
                // made.
                if (this.PrimaryEmailViewModel == null)
                {
                    if (!string.IsNullOrEmpty(this.PrimaryEmail))
                    {
                        this.PrimaryEmailViewModel = new RegisterEmailViewModel(
                            this.apiService,
                            this.contactInfo,
                            this.dialogManager,
                            this.errorFactoryManager,
                            this.sessionManager,
                            this.analyticsService,
                            this.mainThreadDispatcher);
                        // PersonId falls back to 0 when no person is selected, for example before
                        // HasMembershipForFamily has run or after ResetMembers.
                        this.PrimaryEmailViewModel.InitData(new ContactSelection<EmailAddress2>
                        {
                            ContactPosition = Availability2.Available,
                            Contact = new EmailAddress2 { EmailAddress = this.primaryEmail },
                            PersonId = this.SelectedPerson?.PersonId ?? 0,
                        });
                    }
                }

                if (this.PrimaryEmailViewModel == null)
                {
                    return;
                }

                // Each accepted change is pushed to the child and validated there. This includes
                // null or empty values, as long as a child already exists.
                this.PrimaryEmailViewModel.EmailAddress = value;
                this.PrimaryEmailViewModel.Validate();
            }
        }

        /// <summary>
        /// Gets or sets the Alternate Email.
        /// </summary>
        public string AlternateEmail
        {
            get => this.alternateEmail;
            private set
            {
                if (!this.SetProperty(ref this.alternateEmail, value))
                {
                    return;
                }

                // Unlike the primary email, the alternate view model is created even when the
                // value is empty, but not when it is null.
                if (this.AlternateEmailViewModel == null && value != null)
                {
                    // The child is created in the Unavailable position, which is the position this
                    // class uses for the alternate slot everywhere. Unlike the primary setter, no
                    // Validate call follows.
                    this.AlternateEmailViewModel = new RegisterEmailViewModel(
                        this.apiService,
                        this.contactInfo,
                        this.dialogManager,
                        this.errorFactoryManager,
                        this.sessionManager,
                        this.analyticsService,
                        this.mainThreadDispatcher);
                    this.AlternateEmailViewModel.InitData(new ContactSelection<EmailAddress2>
                    {
                        ContactPosition = Availability2.Unavailable,
                        Contact = new EmailAddress2 { EmailAddress = this.alternateEmail },
                        PersonId = this.SelectedPerson?.PersonId ?? 0,
                    });
                }

                // This runs both right after creation and for an existing child, so the child's
                // address follows every accepted change.
                if (this.AlternateEmailViewModel != null)
                {
                    this.AlternateEmailViewModel.EmailAddress = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user has no email.
        /// </summary>
        public bool HasNoEmail
        {
            get => this.hasNoEmail;
            private set => this.SetProperty(ref this.hasNoEmail, value);
        }

        /// <summary>
        /// Gets a value indicating whether the user has no phone.
        /// </summary>
        public bool HasNoPhone
        {
            get => this.hasNoPhone;
            private set => this.SetProperty(ref this.hasNoPhone, value);
        }

        /// <summary>
        /// Gets a value indicating whether the user has no address.
        /// </summary>
        public bool HasNoAddress
        {
            get => this.hasNoAddress;
            private set => this.SetProperty(ref this.hasNoAddress, value);
        }

        /// <summary>
        /// Gets a value indicating whether the email has an edit action.
        /// </summary>
        public bool HasEmailAction
        {
            get => this.hasEmailAction;
            private set => this.SetProperty(ref this.hasEmailAction, value);
        }

        /// <summary>
        /// Gets a value indicating the address has an edit action.
        /// </summary>
        public bool HasAddressAction
        {
            get => this.hasAddressAction;
            private set => this.SetProperty(ref this.hasAddressAction, value);
        }

        /// <summary>
        /// Gets a value indicating the phone has an edit action.
        /// </summary>
        public bool HasPhoneAction
        {
            get => this.hasPhoneAction;
            private set => this.SetProperty(ref this.hasPhoneAction, value);
        }

        /// <summary>
        /// Gets the mobile number.
        /// </summary>
        public PhoneNumber2 MobilePhone
        {
            get => this.mobilePhone;
            private set => this.SetProperty(ref this.mobilePhone, value);
        }

        /// <summary>
        /// Gets the home phone.
        /// </summary>
        public PhoneNumber2 HomePhone
        {
            get => this.homePhone;
            private set => this.SetProperty(ref this.homePhone, value);
        }

        /// <summary>
        /// Gets the alternate phone.
        /// </summary>
        public PhoneNumber2 AlternatePhone
        {
            get => this.alternatePhone;
            private set => this.SetProperty(ref this.alternatePhone, value);
        }

        /// <summary>
        /// Gets the postal address.
        /// </summary>
        public Address3 PostalAddress
        {
            get => this.postalAddress;
            private set => this.SetProperty(ref this.postalAddress, value);
        }

        /// <summary>
        /// Gets the residential address.
        /// </summary>
        public Address3 ResidentialAddress
        {
            get => this.residentialAddress;
            private set => this.SetProperty(ref this.residentialAddress, value);
        }

        /// <summary>
        /// Gets the alternate address.
        /// </summary>
        public Address3 AlternateAddress
        {
            get => this.alternateAddress;
            private set => this.SetProperty(ref this.alternateAddress, value);
        }

        /// <summary>
        /// Gets a value indicating whether the user has online authority to change there details.
        /// </summary>
        public bool HasOnlineAuthority
        {
            get => this.hasOnlineAuthority;
            private set => this.SetProperty(ref this.hasOnlineAuthority, value);
        }

        /// <summary>
        /// Gets a value indicating whether to show authority message.
        /// </summary>
        public bool ShowAuthorityMessage
        {
            get => this.showAuthorityMessage;
            private set => this.SetProperty(ref this.showAuthorityMessage, value);
        }

        /// <summary>
        /// Gets or sets the selected person.
        /// </summary>
        public PersonDetails? SelectedPerson
        {
            get => this.selectedPerson;
            set => this.SetProperty(ref this.selectedPerson, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether email has changed.
        /// </summary>
        public bool EmailHasChanged
        {
            get => this.emailHasChanged;
            set => this.SetProperty(ref this.emailHasChanged, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether mobile phone number has changed.
        /// </summary>
        public bool MobilePhoneNumberHasChanged
        {
            get => this.mobilePhoneNumberHasChanged;
            set => this.SetProperty(ref this.mobilePhoneNumberHasChanged, value);
        }

        /// <summary>
        /// Gets the members list.
        /// </summary>
        public ObservableCollection<PersonDetails> Members => this.membersList;

        /// <summary>
        /// Gets the add new email command.
        /// </summary>
        public RelayCommand<Action> AddNewEmailCommand =>
            this.addNewEmailCommand ??= new RelayCommand<Action>(this.AddNewPrimaryEmail);

        /// <summary>
        /// Gets the inline delete alternate email command.
        /// </summary>
        public RelayCommand InlineDeleteAlternateEmailCommand =>
            this.inlineDeleteAlternateEmailCommand ??= new RelayCommand(this.DeleteAlternateEmail);

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public RelayCommand BackCommand =>
            this.backCommand ??= new RelayCommand(this.Back);

        /// <summary>
        /// Gets the OnPhoneNavigationCommand
        /// </summary>
        public RelayCommand<Availability2> OnPhoneNavigationCommand =>
            this.onPhoneNavigationCommand ??= new RelayCommand<Availability2>(this.OnPhoneNavigation);

        /// <summary>
        /// Gets the OnAddressNavigationCommand
        /// </summary>
        public RelayCommand<Availability2> OnAddressNavigationCommand =>
            this.onAddressNavigationCommand ??= new RelayCommand<Availability2>(this.OnAddressNavigation);

        /// <summary>
        /// Gets the OnAlternateEmailDeleteDialogCommand
        /// </summary>
        public RelayCommand OnAlternateEmailDeleteDialogCommand =>
            this.onAlternateEmailDeleteDialogCommand ??= new RelayCommand(this.AlternateEmailDeleteDialog);

        /// <summary>
        /// The bound flag tells whether the primary email changed. UpdateSignInEmail records it in
        /// analytics and starts the email account-management flow.
        /// </summary>
        public RelayCommand<bool> UpdateSignInEmailCommand =>
            this.updateSignInEmailCommand ??= new RelayCommand<bool>(this.UpdateSignInEmail);

        /// <summary>
        /// This is the mobile counterpart of UpdateSignInEmailCommand and uses the UpdateMobile
        /// account action.
        /// </summary>
        public RelayCommand<bool> UpdateSignInMobileCommand =>
            this.updateSignInMobileCommand ??= new RelayCommand<bool>(this.UpdateSignInMobile);

        /// <summary>
        /// Logs the email event.
        /// </summary>
        public void LogEmailEvent()
        {
            this.analyticsService.Value.LogEvent(StringTable.Text228, null);
        }

        /// <summary>
        /// Logs the alternate email event.
        /// </summary>
        public void LogAlternateEmailEvent()
        {
            this.analyticsService.Value.LogEvent(StringTable.Text229, null);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The current handler is detached explicitly. Clearing the property below then runs
            // the setter's null path, which issues the same removal once more before the stored
            // handler is dropped.
            if (this.PrimaryEmailViewModel != null)
            {
                this.PrimaryEmailViewModel.ValidationChanged -= this.EmailFieldValidation;
            }

            this.EmailFieldValidation = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The on deactivated.
        /// </summary>
        protected override void OnDeactivated()
        {
            // This removes the three registrations made at the end of InitialiseAsync, so refresh
            // and member-reload messages stop reaching this instance. The member list is then
            // cleared on the main thread without waiting.
            this.messenger.Value.Unregister<MembershipState>(this);
            this.messenger.Value.Unregister<PlainWrapper>(this);
            this.messenger.Value.Unregister<ReadOnlyFlag>(this);
            this.ClearMembers();
            base.OnDeactivated();
        }

        /// <summary>
        /// Any ReadOnlyFlag message re-reads the contact details; the message content is not
        /// inspected.
        /// </summary>
        private void PushNotificationReceivedMessageHandler(object recipient, ReadOnlyFlag msg)
        {
            this.RefreshContactDetails();
        }

        private void Back()
        {
            this.navigationService.Value.GoBack();
        }

        /// <summary>
        /// Sends the new opt-in to the contact info service. Only a Refit.ApiException becomes a
        /// generic server-error snackbar; any other exception still runs the finally block and then
        /// faults the task, which the property setter does not await. The analytics event is logged
        /// in both cases and reads the current SmsNotificationsEnabled, not isSmsOptIn.
        /// </summary>
        private async Task UpdateSmsSettingAsync(bool isSmsOptIn)
        {
            var result = true;

            try
            {
                await this.contactInfo.Value.UpdateSmsState(isSmsOptIn);
            }
            catch (Refit.ApiException)
            {
                result = false;
            }
            finally
            {
                if (!result)
                {
                    this.dialogManager.Value.ShowSnackBar(
                        AppResources.GenericServerError,
                        SnackBarStyle.Default);
                }

                this.LogSmsSettingEvent();
            }
        }

        /// <summary>
        /// Maps the slot to a cached phone: Available to mobile, Limited to home, Unavailable to
        /// alternate. Any other value, or a missing phone, leaves Contact null. Every case uses the
        /// same update-phone route, passing a clone and the selected person's id, or 0 when no
        /// person is selected.
        /// </summary>
        private void OnPhoneNavigation(Availability2 identifier)
        {
            PhoneNumber2? phone = null;

            string route = RouteConstants.Bravavel_App_AccountModule_Activity_UpdatePhoneActivity;

            switch (identifier)
            {
                case Availability2.Available:
                {
                    // The as cast yields null if Clone returns some other type, and the edit
                    // screen then receives no phone.
                    var clone = this.contactInfo.Value.MobilePhone?.Clone() as PhoneNumber2;
                    {
                        phone = clone;
                        break;
                    }
                }

                case Availability2.Limited:
                {
                    var clone = this.contactInfo.Value.HomePhone?.Clone() as PhoneNumber2;
                    {
                        phone = clone;
                        break;
                    }
                }

                case Availability2.Unavailable:
                {
                    var clone = this.contactInfo.Value.AlternatePhone?.Clone() as PhoneNumber2;
                    {
                        phone = clone;
                        break;
                    }
                }
                default:
                {
                    break;
                }
            }

            ContactSelection<PhoneNumber2> navigatableObject = new ContactSelection<PhoneNumber2>
            {
                ContactPosition = identifier,
                Contact = phone,
                PersonId = this.SelectedPerson?.PersonId ?? 0,
            };

            this.navigationService.Value.NavigateTo(route, navigatableObject);
        }

        /// <summary>
        /// Only Unavailable opens the single-address editor, with a clone of the alternate address.
        /// Every other slot, including Available and Limited, opens the proceed screen with a clone
        /// of the standard address set, which is null if that set is absent.
        /// </summary>
        private void OnAddressNavigation(Availability2 identifier)
        {
            Address3? address;
            if (identifier == Availability2.Unavailable)
            {
                var clone = this.contactInfo.Value.AlternateAddress?.Clone();
                {
                    address = clone as Address3;
                }

                this.navigationService.Value.NavigateTo(RouteConstants.Bravavel_App_AccountModule_Activity_UpdateAddressActivity, new ContactSelection<Address3>
                {
                    ContactPosition = identifier,
                    Contact = address,
                    PersonId = this.SelectedPerson?.PersonId ?? 0,
                });
            }
            else
            {
                var clone = this.contactInfo.Value.StandardAddresses?.Clone();
                {
                    var addresses = clone as AddressDetails;
                    this.navigationService.Value.NavigateTo(RouteConstants.Bravavel_App_AccountModule_Activity_UpdateAddressProceedActivity, new ContactSelection<AddressDetails>
                    {
                        ContactPosition = identifier,
                        Contact = addresses,
                        PersonId = this.SelectedPerson?.PersonId ?? 0,
                    });
                }
            }
        }

        /// <summary>
        /// The order of steps matters. RefreshContactDetails reads SelectedPerson?.PersonId, so
        /// refreshing before membership loading would give the new email view models a person id of
        /// 0. Handlers are registered last, so messages sent earlier are not received.
        /// RefreshContactDetails runs on this background thread, while the member updates go
        /// through the dispatcher.
        /// </summary>
        private async Task InitialiseAsync()
        {
            try
            {
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.ShowWaitIndicatorAsync);

                await this.HasMembershipForFamily();

                this.RefreshContactDetails();

                this.messenger.Value.Register<MembershipState>(this, this.AppActiveMessageHandler);

                this.messenger.Value.Register<PlainWrapper>(this, this.DismissViewCallback);

                this.messenger.Value.Register<ReadOnlyFlag>(this, this.PushNotificationReceivedMessageHandler);
            }
            catch (Exception exception)
            {
                // A failure at any step is logged and swallowed. The message handlers after the
                // failing step are then never registered.
                await this.errorFactoryManager.Value.LogHandledExceptionAsync(exception);
            }
            finally
            {
                // This runs after a failure as well, so the wait shown at the start is dismissed
                // either way.
                await this.dialogManager.Value.DismissWaitAsync();
            }
        }

        private async Task ShowWaitIndicatorAsync()
        {
            await this.dialogManager.Value.ShowWaitAsync();
        }

        /// <summary>
        /// Declared async void so it can be bound as the command's Action&lt;bool&gt;. This catch
        /// only sees exceptions that escape UpdateAccountAsync, which are the ones thrown by its
        /// analytics call before its own try block.
        /// </summary>
        private async void UpdateSignInEmail(bool hasPrimaryEmailChanged)
        {
            try
            {
                await this.UpdateAccountAsync(
                    AccountManageAction.UpdateEmail,
                    hasPrimaryEmailChanged);
            }
            catch (Exception exception)
            {
                await this.errorFactoryManager.Value.LogHandledExceptionAsync(exception);
            }
        }

        private async void UpdateSignInMobile(bool hasPrimaryMobileChanged)
        {
            try
            {
                await this.UpdateAccountAsync(
                    AccountManageAction.UpdateMobile,
                    hasPrimaryMobileChanged);
            }
            catch (Exception exception)
            {
                await this.errorFactoryManager.Value.LogHandledExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Logs one analytics event with the action name and a completed flag taken from
        /// hasChanged; for example, UpdateEmail with true selects ParameterCompletedActionTrue. It
        /// then shows the wait indicator and starts the account-management activity. Failures there
        /// are logged, and the wait is dismissed in the finally block.
        /// </summary>
        private async Task UpdateAccountAsync(AccountManageAction accountAction, bool hasChanged)
        {
            this.analyticsService.Value.LogEvent(StringTable.Text242, new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(StringTable.Text019, accountAction.ToString()),
                new KeyValuePair<string, string>(StringTable.Text024, (hasChanged ? StringTable.ParameterCompletedActionTrue : StringTable.ParameterCompletedActionFalse)),
            }, false, false);

            try
            {
                await this.dialogManager.Value.ShowWaitAsync();

                await this.onlineAuthService.Value.StartAccountManagementActivityAsync(accountAction);
            }
            catch (Exception e)
            {
                await this.errorFactoryManager.Value.LogHandledExceptionAsync(e);
            }
            finally
            {
                await this.dialogManager.Value.DismissWaitAsync();
            }
        }

        /// <summary>
        /// Chooses between two event names by the property's value when logging happens, which may
        /// differ from the value that started the update.
        /// </summary>
        private void LogSmsSettingEvent()
        {
            this.analyticsService.Value.LogEvent(
                this.SmsNotificationsEnabled
                    ? StringTable.Text232
                    : StringTable.Text233,
                null);
        }

        /// <summary>
        /// Does nothing when the session holds no membership, leaving the current list and
        /// selection as they are. Otherwise the list is rebuilt on the main thread to hold only the
        /// logged-in person, who also becomes SelectedPerson, and both authority flags are copied.
        /// </summary>
        private async Task HasMembershipForFamily()
        {
            var membershipResponse = this.sessionManager.Value.Membership;

            if (membershipResponse != null)
            {
                var mainHubPerson = membershipResponse.LoggedInPerson.ToPersonSummary();
                // The result is set as the first step inside the dispatched delegate. Awaiting it
                // below means the method does not return before the list has been cleared, but by
                // itself it does not wait for the assignments that follow SetResult.
                var clearListItemsCompletionSource = new TaskCompletionSource<bool>();

                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        this.Members.Clear();
                        clearListItemsCompletionSource.SetResult(true);
                        this.SelectedPerson = mainHubPerson;
                        this.HasOnlineAuthority = this.sessionManager.Value.HasOnlineAuthority;
                        this.ShowAuthorityMessage = this.contactInfo.Value.ShowAuthorityMessage;
                        this.Members.Add(mainHubPerson);
                    });

                await clearListItemsCompletionSource.Task;
            }
        }

        private async Task ReloadMembersAsync()
        {
            await this.HasMembershipForFamily();
        }

        /// <summary>
        /// Only messages with HasCompleteSuffix set cause work. The list is cleared through the
        /// dispatcher without waiting, and a reload is started on a pool thread, also without
        /// awaiting.
        /// </summary>
        private void AppActiveMessageHandler(object recipient, MembershipState msg)
        {
            if (!msg.HasCompleteSuffix)
            {
                return;
            }

            this.ClearMembers();

            Task.Run(this.ReloadMembersAsync);
        }

        /// <summary>
        /// Any PlainWrapper message clears the members; contact details are left as they are.
        /// </summary>
        private void DismissViewCallback(object recipient, PlainWrapper msg)
        {
            this.ClearMembers();
        }

        /// <summary>
        /// The dispatcher task is discarded, so callers return before the list is actually emptied.
        /// </summary>
        private void ClearMembers()
        {
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.ResetMembers);
        }

        /// <summary>
        /// With SelectedPerson null, email view models created afterwards get a person id of 0.
        /// </summary>
        private void ResetMembers()
        {
            this.Members.Clear();
            this.SelectedPerson = null;
        }

        /// <summary>
        /// When a primary view model already exists this does nothing, and the callback is not
        /// invoked either. Otherwise it creates one for an empty address in the Available slot
        /// through the property setter, so the validation handler is attached, and only then runs
        /// the optional callback.
        /// </summary>
        private void AddNewPrimaryEmail(Action? singleClickCallback)
        {
            if (this.PrimaryEmailViewModel != null)
            {
                return;
            }

            this.PrimaryEmailViewModel = new RegisterEmailViewModel(
                this.apiService,
                this.contactInfo,
                this.dialogManager,
                this.errorFactoryManager,
                this.sessionManager,
                this.analyticsService,
                this.mainThreadDispatcher);
            this.PrimaryEmailViewModel.InitData(new ContactSelection<EmailAddress2>
            {
                ContactPosition = Availability2.Available,
                Contact = new EmailAddress2(),
                PersonId = this.SelectedPerson?.PersonId ?? 0,
            });

            singleClickCallback?.Invoke();
        }

        /// <summary>
        /// Deletes the alternate email at once, with no confirmation; AlternateEmailDeleteDialog is
        /// the path that asks first. Nothing happens when no alternate view model exists.
        /// </summary>
        private void DeleteAlternateEmail()
        {
            if (this.AlternateEmailViewModel == null)
            {
                return;
            }

            this.AlternateEmailViewModel.DeleteCommand.Execute(default);
        }

        /// <summary>
        /// The user's yes or no answer is passed to ShowAlertCallback as a bool.
        /// </summary>
        private void AlternateEmailDeleteDialog()
        {
            this.dialogManager.Value.ShowMessage(
                AppResources.AlternateEmailRemoveLabel,
                AppResources.DeleteAlternateAlertTitle,
                AppResources.Yes,
                AppResources.No,
                this.ShowAlertCallback);
        }

        /// <summary>
        /// The null-conditional call does nothing if RefreshContactDetails has set the alternate
        /// view model to null since the dialog was shown.
        /// </summary>
        private void ShowAlertCallback(bool confirmed)
        {
            if (confirmed)
            {
                this.AlternateEmailViewModel?.DeleteCommand.Execute(default);
            }
        }

        /// <summary>
        /// Refreshes the contact details from the current person's contact info.
        /// </summary>
        private void RefreshContactDetails()
        {
            var contactDetails = this.contactInfo.Value;

            // Flags are copied straight from the contact info. Phones and addresses are assigned
            // as clones rather than the instances held by contactInfo, and each missing value
            // becomes null.
            this.HasNoEmail = contactDetails.HasNoEmail;
            this.HasNoPhone = contactDetails.HasNoPhone;
            this.HasNoAddress = contactDetails.HasNoAddress;
            this.HasEmailAction = contactDetails.HasEmailAction;
            this.HasAddressAction = contactDetails.HasAddressAction;
            this.HasPhoneAction = contactDetails.HasPhoneAction;
            this.MobilePhone = contactDetails.MobilePhone?.Clone() as PhoneNumber2;
            this.HomePhone = contactDetails.HomePhone?.Clone() as PhoneNumber2;
            this.AlternatePhone = contactDetails.AlternatePhone?.Clone() as PhoneNumber2;
            this.PostalAddress = contactDetails.PostalAddress?.Clone() as Address3;
            this.ResidentialAddress = contactDetails.ResidentialAddress?.Clone() as Address3;

            // The property pattern matches only a non-null StandardAddresses whose
            // IsResidentialSameAsPostal is true. In that case the residential value just assigned
            // is replaced by a clone of the postal address.
            if (contactDetails.StandardAddresses is
                {
                    IsResidentialSameAsPostal: true,
                })
            {
                this.ResidentialAddress = contactDetails.PostalAddress?.Clone() as Address3;

                if (this.ResidentialAddress != null)
                {
                    // ContactId is cleared on the object now held by ResidentialAddress, after its
                    // change notification has already been raised.
                    this.ResidentialAddress.ContactId = null;
                }
            }

            this.AlternateAddress = contactDetails.AlternateAddress?.Clone() as Address3;
            this.HasOnlineAuthority = this.sessionManager.Value.HasOnlineAuthority;
            var primary = contactDetails.PrimaryEmail?.Clone() as EmailAddress2;
            var alternate = contactDetails.AlternateEmail?.Clone() as EmailAddress2;
            // The backing field is written directly so the setter's server update does not run,
            // and the notification is then raised by hand. With no mobile phone the value is
            // false.
            this.smsNotificationsEnabled = contactDetails.MobilePhone?.IsSmsOptIn ?? default;
            this.OnPropertyChanged(nameof(this.SmsNotificationsEnabled));

            // A fresh view model replaces any existing one on every refresh that has a primary
            // address. It is assigned before PrimaryEmail, so the setter finds it and builds no
            // second one. Example: loading address X over a previous null stores X, pushes it to
            // that view model and validates; if PrimaryEmail already held X, the setter returns
            // early and no Validate runs.
            if (!string.IsNullOrEmpty(primary?.EmailAddress))
            {
                this.PrimaryEmailViewModel = new RegisterEmailViewModel(
                    this.apiService,
                    this.contactInfo,
                    this.dialogManager,
                    this.errorFactoryManager,
                    this.sessionManager,
                    this.analyticsService,
                    this.mainThreadDispatcher);
                this.PrimaryEmailViewModel.InitData(new ContactSelection<EmailAddress2>
                {
                    ContactPosition = Availability2.Available,
                    Contact = primary,
                    PersonId = this.SelectedPerson?.PersonId ?? 0,
                });
                this.PrimaryEmail = primary.EmailAddress;
            }
            else
            {
                // Clearing the view model first means the null assignment below finds no view
                // model and, since the value is empty, creates none.
                this.PrimaryEmailViewModel = null;
                this.PrimaryEmail = null;
            }

            if (alternate == null)
            {
                // Same order as the primary email: the AlternateEmail setter then finds no view
                // model and, because the value is null, does not create a new one.
                this.AlternateEmailViewModel = null;
                this.AlternateEmail = null;
            }
            else
            {
                // Any non-null alternate gets a fresh view model in the Unavailable slot, even
                // when its address is empty.
                this.AlternateEmailViewModel = new RegisterEmailViewModel(
                    this.apiService,
                    this.contactInfo,
                    this.dialogManager,
                    this.errorFactoryManager,
                    this.sessionManager,
                    this.analyticsService,
                    this.mainThreadDispatcher);
                this.AlternateEmailViewModel.InitData(new ContactSelection<EmailAddress2>
                {
                    ContactPosition = Availability2.Unavailable,
                    Contact = alternate,
                    PersonId = this.SelectedPerson?.PersonId ?? 0,
                });
                this.AlternateEmail = alternate.EmailAddress;
            }

            // Runs after every refresh, so the change flags reflect the values just loaded.
            this.CheckUpdatedItems();
        }

        private void CheckUpdatedItems()
        {
            // The first call that sees a non-null primary email sets the baseline. While the
            // baseline is null, each call tries again and leaves EmailHasChanged untouched.
            // Example: the first refresh has no email and the second loads X, so X becomes the
            // baseline; only a third refresh loading Y sets EmailHasChanged to true.
            if (this.initialPrimaryEmailValue == null)
            {
                this.initialPrimaryEmailValue = this.PrimaryEmail;
            }
            else
            {
                this.EmailHasChanged = this.initialPrimaryEmailValue != this.primaryEmail;
            }

            // The mobile phone follows the same scheme. The comparison calls Equals on the
            // baseline object captured earlier, passing the phone from the latest refresh.
            if (this.initialMobilePhone == null)
            {
                this.initialMobilePhone = this.MobilePhone;
            }
            else
            {
                this.MobilePhoneNumberHasChanged = !this.initialMobilePhone.Equals(this.MobilePhone);
            }
        }
    }
}
