/*
 * Backs a contact settings screen. It copies a member's emails, phones, addresses and SMS opt-in
 * from the contact details service into bindable properties, and sends edits on to
 * ContactEmailEditor instances, to the phone and address edit screens, or to the account
 * management flow. The constructor starts InitializeAsync in the background, which fills Members
 * from the membership service, runs LoadContactDetails and then registers for three messenger
 * messages that OnDeactivated later unregisters. Each call to LoadContactDetails replaces the
 * copied values and editors, and TrackChanges compares them with the first values it saw. The SMS
 * toggle sends its new state in the background and shows an error dialog when the API call fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using CommunityToolkit.Mvvm.Input;
using Refit;

namespace App.Claims {
	/// <summary>
	/// View model for the contact settings screen.
	/// </summary>
	public sealed class ContactSettingsViewModel : ViewModelBase<ContactSettingsViewModel>, IActivatable, INotifyPropertyChanged
	{
		/// <summary>
		/// Every service is held as a Lazy and resolved only at its first .Value access, so the
		/// constructor resolves none of them.
		/// </summary>
		private readonly Lazy<IContactDetails> contactDetails;

		private readonly Lazy<MembershipService> membershipService;

		private readonly Lazy<NavigationService> navigationService;

		private readonly Lazy<IContactApi> contactApi;

		private readonly Lazy<IExtendedDialogService> dialogService;

		private readonly Lazy<ILoggingService> loggingService;

		private readonly Lazy<IAnalyticsTracker> analyticsTracker;

		private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

		private readonly Lazy<IAccountManagementFlow> accountManagementFlow;

		private readonly Lazy<ISharedMessenger> messenger;

		/// <summary>
		/// Backing field for the SMS toggle; LoadContactDetails writes it directly so a reload does
		/// not go through the setter and send the state back to the service.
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

		private PhoneDetails mobilePhone;

		private PhoneDetails homePhone;

		private PhoneDetails alternatePhone;

		private PostalAddress2 postalAddress;

		private PostalAddress2 residentialAddress;

		private PostalAddress2 alternateAddress;

		private bool hasOnlineAuthority;

		private bool showAuthorityMessage;

		private ContactEmailEditor primaryEmailViewModel;

		private ContactEmailEditor alternateEmailViewModel;

		private PersonDetails selectedPerson;

		private RelayCommand backCommand;

		private RelayCommand<PaymentMode> onPhoneNavigationCommand;

		private RelayCommand<PaymentMode> onAddressNavigationCommand;

		private RelayCommand onAlternateEmailDeleteDialogCommand;

		private RelayCommand<Action> addNewEmailCommand;

		private RelayCommand inlineDeleteAlternateEmailCommand;

		/// <summary>
		/// Handler attached to the primary email editor's EmailValidated event; it is kept here so
		/// it can be attached to editors that are created after it is set.
		/// </summary>
		private EventHandler<EmailValidationEventArgs> emailFieldValidation;

		/// <summary>
		/// Baseline for EmailHasChanged, taken by the first TrackChanges call that finds it null.
		/// </summary>
		private string originalPrimaryEmail;

		/// <summary>
		/// Baseline for MobilePhoneNumberHasChanged, captured the same way as originalPrimaryEmail.
		/// </summary>
		private PhoneDetails originalMobilePhone;

		private bool emailHasChanged;

		private bool mobilePhoneNumberHasChanged;

		private RelayCommand<bool> updateSignInMobileCommand;

		private RelayCommand<bool> updateSignInEmailCommand;

		/// <summary>
		/// Holds at most the logged-in person: RefreshMembersAsync clears it before adding that one
		/// entry, and ResetMembers empties it.
		/// </summary>
		private readonly ObservableCollection<PersonDetails> members = new ObservableCollection<PersonDetails>();

		/// <summary>
		/// The contacts settings key.
		/// </summary>
		public const string ContactsSettingsKey = "settings.contacts";

		/// <summary>
		/// Gets or sets a value indicating whether the SMS notifications are turned on.
		/// </summary>
		public bool SmsNotificationsEnabled
		{
			get
			{
				return smsNotificationsEnabled;
			}
			set
			{
				// The notification is raised under the name passed here. The service update starts
				// only when SetProperty reports a new value, and it runs on the thread pool
				// without being awaited, so the setter returns before the call completes.
				if (SetProperty(ref smsNotificationsEnabled, value, "PersonalDetailsIsSMSOptin"))
				{
					_ = Task.Run(() => UpdateSmsStateAsync(value));
				}
			}
		}

		/// <summary>
		/// Gets the primary email field view model.
		/// </summary>
		/// <value>
		/// The primary email view model.
		/// </value>
		public ContactEmailEditor PrimaryEmailViewModel
		{
			get
			{
				return primaryEmailViewModel;
			}
			private set
			{
				if (!SetProperty(ref primaryEmailViewModel, value, "PrimaryEmailViewModel"))
				{
					return;
				}
				// A newly assigned editor picks up any handler already stored. Together with the
				// EmailFieldValidation setter, this attaches the handler whichever of the two is
				// set first.
				if (EmailFieldValidation != null && PrimaryEmailViewModel != null)
				{
					PrimaryEmailViewModel.EmailValidated += EmailFieldValidation;
				}
			}
		}

		/// <summary>
		/// Gets the alternate email field view model.
		/// </summary>
		/// <value>
		/// The alternate email view model.
		/// </value>
		public ContactEmailEditor AlternateEmailViewModel
		{
			get
			{
				return alternateEmailViewModel;
			}
			private set
			{
				SetProperty(ref alternateEmailViewModel, value, "AlternateEmailViewModel");
			}
		}

		/// <summary>
		/// Occurs when email field is validated.
		/// </summary>
		/// <value>
		/// The email field validation event handler.
		/// </value>
		public EventHandler<EmailValidationEventArgs> EmailFieldValidation
		{
			get
			{
				return emailFieldValidation;
			}
			set
			{
				// Only the current primary editor is touched. A non-null value is added to its
				// event, and null removes the handler stored so far.
				if (PrimaryEmailViewModel != null)
				{
					if (value != null)
					{
						PrimaryEmailViewModel.EmailValidated += value;
					}
					else
					{
						PrimaryEmailViewModel.EmailValidated -= EmailFieldValidation;
					}
				}
				// The field is overwritten only after the removal above, which still needs the old
				// handler to unsubscribe it.
				SetProperty(ref emailFieldValidation, value, "EmailFieldValidation");
			}
		}

		/// <summary>
		/// Gets or sets the primary email.
		/// </summary>
		/// <value>
		/// The email for the primary person.
		/// </value>
		public string PrimaryEmail
		{
			get
			{
				return primaryEmail;
			}
			set
			{
				if (!SetProperty(ref primaryEmail, value, "PrimaryEmail"))
				{
					return;
				}
				if (PrimaryEmailViewModel == null && !string.IsNullOrEmpty(PrimaryEmail))
				{
					PrimaryEmailViewModel = new ContactEmailEditor(contactApi, contactDetails, dialogService, loggingService, membershipService, analyticsTracker, mainThreadDispatcher);
					PrimaryEmailViewModel.InitData(new ContactNavigationState<EmailDetails>
					{
						ContactPosition = PaymentMode.Option1,
						Contact = new EmailDetails
						{
							EmailAddress = primaryEmail
						},
						PersonId = selectedPerson?.PersonId ?? 0L
					});
				}
				// When the value is empty and no editor exists, the method stops here. Otherwise
				// the editor receives the value and is validated again, even when that value is
				// empty.
				if (PrimaryEmailViewModel == null)
				{
					return;
				}
				PrimaryEmailViewModel.EmailAddress = value;
				PrimaryEmailViewModel.Validate();
			}
		}

		/// <summary>
		/// Gets the alternate email.
		/// </summary>
		/// <value>
		/// The email for the alternate person.
		/// </value>
		public string AlternateEmail
		{
			get
			{
				return alternateEmail;
			}
			private set
			{
				if (!SetProperty(ref alternateEmail, value, "AlternateEmail"))
				{
					return;
				}
				// Unlike the primary email, the editor is created even when the new value is
				// empty, but not when it is null.
				if (AlternateEmailViewModel == null && value != null)
				{
					AlternateEmailViewModel = new ContactEmailEditor(contactApi, contactDetails, dialogService, loggingService, membershipService, analyticsTracker, mainThreadDispatcher);
					AlternateEmailViewModel.InitData(new ContactNavigationState<EmailDetails>
					{
						ContactPosition = PaymentMode.Option3,
						Contact = new EmailDetails
						{
							EmailAddress = alternateEmail
						},
						PersonId = selectedPerson?.PersonId ?? 0L
					});
				}
				// Unlike the primary email, the alternate editor only receives the address and is
				// not validated here.
				if (AlternateEmailViewModel != null)
				{
					AlternateEmailViewModel.EmailAddress = value;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has no email address.
		/// </summary>
		public bool HasNoEmail
		{
			get
			{
				return hasNoEmail;
			}
			private set
			{
				SetProperty(ref hasNoEmail, value, "HasNoEmail");
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has no phone.
		/// </summary>
		public bool HasNoPhone
		{
			get
			{
				return hasNoPhone;
			}
			private set
			{
				SetProperty(ref hasNoPhone, value, "HasNoPhone");
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has no address.
		/// </summary>
		public bool HasNoAddress
		{
			get
			{
				return hasNoAddress;
			}
			private set
			{
				SetProperty(ref hasNoAddress, value, "HasNoAddress");
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has email action.
		/// </summary>
		public bool HasEmailAction
		{
			get
			{
				return hasEmailAction;
			}
			private set
			{
				SetProperty(ref hasEmailAction, value, "HasEmailAction");
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has address action.
		/// </summary>
		public bool HasAddressAction
		{
			get
			{
				return hasAddressAction;
			}
			private set
			{
				SetProperty(ref hasAddressAction, value, "HasAddressAction");
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has phone action.
		/// </summary>
		public bool HasPhoneAction
		{
			get
			{
				return hasPhoneAction;
			}
			private set
			{
				SetProperty(ref hasPhoneAction, value, "HasPhoneAction");
			}
		}

		/// <summary>
		/// Gets the mobile phone.
		/// </summary>
		/// <value>
		/// The mobile phone.
		/// </value>
		public PhoneDetails MobilePhone
		{
			get
			{
				return mobilePhone;
			}
			private set
			{
				SetProperty(ref mobilePhone, value, "MobilePhone");
			}
		}

		/// <summary>
		/// Gets the home phone.
		/// </summary>
		/// <value>
		/// The home phone.
		/// </value>
		public PhoneDetails HomePhone
		{
			get
			{
				return homePhone;
			}
			private set
			{
				SetProperty(ref homePhone, value, "HomePhone");
			}
		}

		/// <summary>
		/// Gets the alternate phone.
		/// </summary>
		/// <value>
		/// The alternate phone.
		/// </value>
		public PhoneDetails AlternatePhone
		{
			get
			{
				return alternatePhone;
			}
			private set
			{
				SetProperty(ref alternatePhone, value, "AlternatePhone");
			}
		}

		/// <summary>
		/// Gets the postal address.
		/// </summary>
		/// <value>
		/// The postal address.
		/// </value>
		public PostalAddress2 PostalAddress
		{
			get
			{
				return postalAddress;
			}
			private set
			{
				SetProperty(ref postalAddress, value, "PostalAddress");
			}
		}

		/// <summary>
		/// Gets the residential address.
		/// </summary>
		/// <value>
		/// The residential address.
		/// </value>
		public PostalAddress2 ResidentialAddress
		{
			get
			{
				return residentialAddress;
			}
			private set
			{
				SetProperty(ref residentialAddress, value, "ResidentialAddress");
			}
		}

		/// <summary>
		/// Gets the alternate address.
		/// </summary>
		/// <value>
		/// The alternate address.
		/// </value>
		public PostalAddress2 AlternateAddress
		{
			get
			{
				return alternateAddress;
			}
			private set
			{
				SetProperty(ref alternateAddress, value, "AlternateAddress");
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has online authority.
		/// </summary>
		public bool HasOnlineAuthority
		{
			get
			{
				return hasOnlineAuthority;
			}
			private set
			{
				SetProperty(ref hasOnlineAuthority, value, "HasOnlineAuthority");
			}
		}

		/// <summary>
		/// Gets a value indicating whether to show the authority message.
		/// </summary>
		public bool ShowAuthorityMessage
		{
			get
			{
				return showAuthorityMessage;
			}
			private set
			{
				SetProperty(ref showAuthorityMessage, value, "ShowAuthorityMessage");
			}
		}

		/// <summary>
		/// Gets or sets the selected person.
		/// </summary>
		public PersonDetails SelectedPerson
		{
			get
			{
				return selectedPerson;
			}
			set
			{
				SetProperty(ref selectedPerson, value, "SelectedPerson");
			}
		}

		/// <summary>
		/// Gets a value indicating whether this email has changed.
		/// </summary>
		public bool EmailHasChanged
		{
			get
			{
				return emailHasChanged;
			}
			set
			{
				SetProperty(ref emailHasChanged, value, "EmailHasChanged");
			}
		}

		/// <summary>
		/// Gets a value indicating whether this mobile phone number has changed.
		/// </summary>
		public bool MobilePhoneNumberHasChanged
		{
			get
			{
				return mobilePhoneNumberHasChanged;
			}
			set
			{
				SetProperty(ref mobilePhoneNumberHasChanged, value, "MobilePhoneNumberHasChanged");
			}
		}

		/// <summary>
		/// Gets a list of members for the account.
		/// </summary>
		public ObservableCollection<PersonDetails> Members => members;

		/// <summary>
		/// Gets the add new email command.
		/// </summary>
		public RelayCommand<Action> AddNewEmailCommand
		{
			get
			{
				// Each command is built on first access and cached in its field, so bindings that
				// read the property repeatedly get the same instance.
				RelayCommand<Action> relayCommand = addNewEmailCommand;
				if (relayCommand == null)
				{
					relayCommand = (addNewEmailCommand = new RelayCommand<Action>(AddNewEmail));
				}
				return relayCommand;
			}
		}

		/// <summary>
		/// Gets the inline delete alternate email command.
		/// </summary>
		public RelayCommand InlineDeleteAlternateEmailCommand
		{
			get
			{
				RelayCommand relayCommand = inlineDeleteAlternateEmailCommand;
				if (relayCommand == null)
				{
					relayCommand = (inlineDeleteAlternateEmailCommand = new RelayCommand(InlineDeleteAlternateEmail));
				}
				return relayCommand;
			}
		}

		/// <summary>
		/// Gets the back command.
		/// </summary>
		public RelayCommand BackCommand
		{
			get
			{
				RelayCommand relayCommand = backCommand;
				if (relayCommand == null)
				{
					relayCommand = (backCommand = new RelayCommand(GoBack));
				}
				return relayCommand;
			}
		}

		/// <summary>
		/// Gets the on phone navigation command.
		/// </summary>
		public RelayCommand<PaymentMode> OnPhoneNavigationCommand
		{
			get
			{
				RelayCommand<PaymentMode> relayCommand = onPhoneNavigationCommand;
				if (relayCommand == null)
				{
					relayCommand = (onPhoneNavigationCommand = new RelayCommand<PaymentMode>(NavigateToPhone));
				}
				return relayCommand;
			}
		}

		/// <summary>
		/// Gets the on address navigation command.
		/// </summary>
		public RelayCommand<PaymentMode> OnAddressNavigationCommand
		{
			get
			{
				RelayCommand<PaymentMode> relayCommand = onAddressNavigationCommand;
				if (relayCommand == null)
				{
					relayCommand = (onAddressNavigationCommand = new RelayCommand<PaymentMode>(NavigateToAddress));
				}
				return relayCommand;
			}
		}

		/// <summary>
		/// Gets the on alternate email delete dialog command.
		/// </summary>
		public RelayCommand OnAlternateEmailDeleteDialogCommand
		{
			get
			{
				RelayCommand relayCommand = onAlternateEmailDeleteDialogCommand;
				if (relayCommand == null)
				{
					relayCommand = (onAlternateEmailDeleteDialogCommand = new RelayCommand(ShowDeleteAlternateEmailDialog));
				}
				return relayCommand;
			}
		}

		/// <summary>
		/// Gets the update sign in email command.
		/// </summary>
		public RelayCommand<bool> UpdateSignInEmailCommand
		{
			get
			{
				RelayCommand<bool> relayCommand = updateSignInEmailCommand;
				if (relayCommand == null)
				{
					relayCommand = (updateSignInEmailCommand = new RelayCommand<bool>(UpdateSignInEmail));
				}
				return relayCommand;
			}
		}

		/// <summary>
		/// Gets the update sign in mobile command.
		/// </summary>
		public RelayCommand<bool> UpdateSignInMobileCommand
		{
			get
			{
				RelayCommand<bool> relayCommand = updateSignInMobileCommand;
				if (relayCommand == null)
				{
					relayCommand = (updateSignInMobileCommand = new RelayCommand<bool>(UpdateSignInMobile));
				}
				return relayCommand;
			}
		}

		/// <summary>
		/// Each of these two methods records one tap event and changes no state.
		/// </summary>
		public void LogPrimaryEmailEvent()
		{
			analyticsTracker.Value.LogEvent(AnalyticsEvents.PrimaryEmailTapped);
		}

		public void LogAlternateEmailEvent()
		{
			analyticsTracker.Value.LogEvent(AnalyticsEvents.AlternateEmailTapped);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContactSettingsViewModel" /> class.
		/// </summary>
		/// <param name="navigationService">The navigation service.</param>
		/// <param name="contactInfoService">The contact information service.</param>
		/// <param name="accountDataLookup">The account data lookup.</param>
		/// <param name="contactApi">The contact api.</param>
		/// <param name="alerter">The alerter.</param>
		/// <param name="loggingService">The logging service.</param>
		/// <param name="analyticsService">The analytics service.</param>
		/// <param name="mainThreadInvoker">The main thread invoker.</param>
		/// <param name="profileFlow">The profile flow.</param>
		/// <param name="messenger">The messenger.</param>
		public ContactSettingsViewModel(Lazy<NavigationService> navigationService, Lazy<IContactDetails> contactInfoService, Lazy<MembershipService> accountDataLookup, Lazy<IContactApi> contactApi, Lazy<IExtendedDialogService> alerter, Lazy<ILoggingService> loggingService, Lazy<IAnalyticsTracker> analyticsService, Lazy<IMainThreadDispatcher> mainThreadInvoker, Lazy<IAccountManagementFlow> profileFlow, Lazy<ISharedMessenger> messenger)
		{
			// The parameter names differ from the field names; each Lazy is stored as it is,
			// without being resolved.
			this.navigationService = navigationService;
			contactDetails = contactInfoService;
			membershipService = accountDataLookup;
			this.contactApi = contactApi;
			dialogService = alerter;
			this.loggingService = loggingService;
			analyticsTracker = analyticsService;
			mainThreadDispatcher = mainThreadInvoker;
			accountManagementFlow = profileFlow;
			this.messenger = messenger;
			// InitializeAsync runs on the thread pool and is not awaited, so the constructor
			// returns while the properties still hold their defaults.
			_ = Task.Run(InitializeAsync);
		}

		protected override void Dispose(bool disposing)
		{
			// The handler is removed from the primary editor first. Setting the property to null
			// afterwards clears the stored handler, so no editor assigned later attaches it again.
			if (PrimaryEmailViewModel != null)
			{
				PrimaryEmailViewModel.EmailValidated -= EmailFieldValidation;
			}
			EmailFieldValidation = null;
			base.Dispose(disposing);
		}

		protected override void OnDeactivated()
		{
			// These three unregistrations match the registrations made at the end of
			// InitializeAsync.
			messenger.Value.Unregister<RefreshRequestedMessage>(this);
			messenger.Value.Unregister<AuthorityChangedMessage>(this);
			messenger.Value.Unregister<ContactChangedMessage>(this);
			ClearMembers();
			base.OnDeactivated();
		}

		/// <summary>
		/// Rereads every contact field from the service, which also rebuilds the email editors and
		/// runs TrackChanges again.
		/// </summary>
		private void OnContactChanged(object sender, ContactChangedMessage message)
		{
			LoadContactDetails();
		}

		private void GoBack()
		{
			navigationService.Value.GoBack();
		}

		/// <summary>
		/// Only ApiException counts as a failure and produces the connection error dialog. Any
		/// other exception leaves succeeded true, so the finally block skips the dialog but still
		/// logs, and the exception stays on the discarded task. The toggle is not set back on
		/// failure.
		/// </summary>
		private async Task UpdateSmsStateAsync(bool smsOptIn)
		{
			bool succeeded = true;
			try
			{
				try
				{
					await contactDetails.Value.UpdateSmsState(smsOptIn);
				}
				catch (ApiException)
				{
					succeeded = false;
				}
			}
			finally
			{
				if (!succeeded)
				{
					await ((IDialogService)dialogService.Value).ShowMessage(AppResources.ConnectionErrorDescription, AppResources.ConnectionErrorTitle, AppResources.OkButton, null);
				}
				// The logged event reads the current SmsNotificationsEnabled value and not the
				// smsOptIn argument.
				LogSmsNotificationsEvent();
			}
		}

		/// <summary>
		/// The edit screen receives a clone rather than the instance held by the contact details
		/// service. A position other than the three listed sends a null contact.
		/// </summary>
		private void NavigateToPhone(PaymentMode position)
		{
			PhoneDetails phone = null;
			switch (position)
			{
			case PaymentMode.Option1:
				// When the service has no phone for this position, the null-conditional leaves
				// phone null, and the screen is still opened.
				phone = (PhoneDetails)contactDetails.Value.MobilePhone?.Clone();
				break;
			case PaymentMode.Option2:
				phone = (PhoneDetails)contactDetails.Value.HomePhone?.Clone();
				break;
			case PaymentMode.Option3:
				phone = (PhoneDetails)contactDetails.Value.AlternatePhone?.Clone();
				break;
			}
			// PersonId falls back to 0 when no person is selected, for example after ClearMembers
			// has run.
			navigationService.Value.NavigateTo("AccountInformationPhone", new ContactNavigationState<PhoneDetails>
			{
				ContactPosition = position,
				Contact = phone,
				PersonId = selectedPerson?.PersonId ?? 0L
			});
		}

		private void NavigateToAddress(PaymentMode position)
		{
			// Option3 opens the alternate address alone. Every other position sends a copy of the
			// whole standard address set, and ContactPosition tells the screen which entry is
			// meant.
			if (position == PaymentMode.Option3)
			{
				PostalAddress2 clone = (PostalAddress2)contactDetails.Value.AlternateAddress?.Clone();
				navigationService.Value.NavigateTo("AccountInformationAddress", new ContactNavigationState<PostalAddress2>
				{
					ContactPosition = position,
					Contact = clone,
					PersonId = selectedPerson?.PersonId ?? 0L
				});
				return;
			}
			StandardAddressSet addresses = (StandardAddressSet)contactDetails.Value.StandardAddresses?.Copy();
			navigationService.Value.NavigateTo("AccountInformationAddress", new ContactNavigationState<StandardAddressSet>
			{
				ContactPosition = position,
				Contact = addresses,
				PersonId = selectedPerson?.PersonId ?? 0L
			});
		}

		/// <summary>
		/// Members are loaded before LoadContactDetails so that selectedPerson is set when the
		/// email editors read PersonId. Messages are registered only after both steps succeed; if
		/// either throws, the finally block still dismisses the wait indicator, but no message
		/// handlers are registered.
		/// </summary>
		private async Task InitializeAsync()
		{
			try
			{
				// The wait indicator is shown through the main thread dispatcher, while
				// DismissWaitAsync below is called directly.
				await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(ShowWaitIndicatorAsync);
				await RefreshMembersAsync();
				LoadContactDetails();
				messenger.Value.Register<RefreshRequestedMessage>(this, OnRefreshRequested);
				messenger.Value.Register<AuthorityChangedMessage>(this, OnAuthorityChanged);
				messenger.Value.Register<ContactChangedMessage>(this, OnContactChanged);
			}
			finally
			{
				await dialogService.Value.DismissWaitAsync();
			}
		}

		private void OnRefreshRequested(object sender, RefreshRequestedMessage message)
		{
			// A refresh message with IsRefreshRequired false is ignored. Otherwise the list is
			// cleared on the main thread and reloaded on the thread pool; neither call is awaited.
			if (message.IsRefreshRequired)
			{
				ClearMembers();
				_ = Task.Run(ReloadMembersAsync);
			}
		}

		private void OnAuthorityChanged(object sender, AuthorityChangedMessage message)
		{
			// Authority changes only empty the list and clear the selection; nothing here reloads
			// them.
			ClearMembers();
		}

		private void ClearMembers()
		{
			// The reset is queued on the main thread and not awaited, so callers continue before
			// Members is emptied.
			_ = mainThreadDispatcher.Value.InvokeOnMainThreadAsync(ResetMembers);
		}

		private async Task RefreshMembersAsync()
		{
			// With no membership the method returns at once and leaves Members and SelectedPerson
			// as they were.
			Membership2 membership = membershipService.Value.Membership;
			if (membership == null)
			{
				return;
			}
			// The lambda sets the completion source as its last step. Awaiting completion.Task
			// makes the method wait until the list, selection and authority flags have actually
			// been set on the main thread.
			TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
			PersonDetails person = membership.LoggedInPerson.ToPersonDetails();
			await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
			{
				Members.Clear();
				Members.Add(person);
				SelectedPerson = person;
				HasOnlineAuthority = membershipService.Value.HasOnlineAuthority;
				ShowAuthorityMessage = contactDetails.Value.ShowAuthorityMessage;
				completion.SetResult(true);
			});
			await completion.Task;
		}

		/// <summary>
		/// Each value is cloned before it is assigned, so the bound properties do not share
		/// instances with the contact details service.
		/// </summary>
		private void LoadContactDetails()
		{
			HasNoEmail = contactDetails.Value.HasNoEmail;
			HasNoPhone = contactDetails.Value.HasNoPhone;
			HasNoAddress = contactDetails.Value.HasNoAddress;
			HasEmailAction = contactDetails.Value.HasEmailAction;
			HasAddressAction = contactDetails.Value.HasAddressAction;
			HasPhoneAction = contactDetails.Value.HasPhoneAction;
			MobilePhone = (PhoneDetails)contactDetails.Value.MobilePhone?.Clone();
			HomePhone = (PhoneDetails)contactDetails.Value.HomePhone?.Clone();
			AlternatePhone = (PhoneDetails)contactDetails.Value.AlternatePhone?.Clone();
			PostalAddress = (PostalAddress2)contactDetails.Value.PostalAddress?.Clone();
			ResidentialAddress = (PostalAddress2)contactDetails.Value.ResidentialAddress?.Clone();
			// When the set reports residential as the same as postal, the residential value read
			// just above is replaced by a clone of the postal address. Its ContactId is cleared so
			// the copy does not carry the postal entry's identifier.
			if (contactDetails.Value.StandardAddresses?.IsResidentialSameAsPostal == true)
			{
				ResidentialAddress = (PostalAddress2)contactDetails.Value.PostalAddress?.Clone();
				if (ResidentialAddress != null)
				{
					ResidentialAddress.ContactId = null;
				}
			}
			AlternateAddress = (PostalAddress2)contactDetails.Value.AlternateAddress?.Clone();
			HasOnlineAuthority = membershipService.Value.HasOnlineAuthority;
			EmailDetails primary = (EmailDetails)contactDetails.Value.PrimaryEmail?.Clone();
			EmailDetails alternate = (EmailDetails)contactDetails.Value.AlternateEmail?.Clone();
			// A missing mobile phone gives false. The field is written directly and the change
			// announced by hand, which skips the setter's service update.
			smsNotificationsEnabled = (contactDetails.Value.MobilePhone?.IsSmsOptIn).GetValueOrDefault();
			OnPropertyChanged("SmsNotificationsEnabled");
			// A new primary editor replaces any existing one, even when the address is unchanged.
			// PrimaryEmail is set after it, so that setter finds an editor, creates none, and only
			// passes the address on and validates it.
			if (primary != null && !string.IsNullOrEmpty(primary.EmailAddress))
			{
				PrimaryEmailViewModel = new ContactEmailEditor(contactApi, contactDetails, dialogService, loggingService, membershipService, analyticsTracker, mainThreadDispatcher);
				PrimaryEmailViewModel.InitData(new ContactNavigationState<EmailDetails>
				{
					ContactPosition = PaymentMode.Option1,
					Contact = primary,
					PersonId = selectedPerson?.PersonId ?? 0L
				});
				PrimaryEmail = primary.EmailAddress;
			}
			else
			{
				// The editor is cleared before the email, so the PrimaryEmail setter sees no
				// editor and does not push null into the old one.
				PrimaryEmailViewModel = null;
				PrimaryEmail = null;
			}
			// An alternate email with an empty address still gets an editor; only a null alternate
			// clears it.
			if (alternate == null)
			{
				AlternateEmailViewModel = null;
				AlternateEmail = null;
			}
			else
			{
				AlternateEmailViewModel = new ContactEmailEditor(contactApi, contactDetails, dialogService, loggingService, membershipService, analyticsTracker, mainThreadDispatcher);
				AlternateEmailViewModel.InitData(new ContactNavigationState<EmailDetails>
				{
					ContactPosition = PaymentMode.Option3,
					Contact = alternate,
					PersonId = selectedPerson?.PersonId ?? 0L
				});
				AlternateEmail = alternate.EmailAddress;
			}
			TrackChanges();
		}

		/// <summary>
		/// The first call records the baselines, and later calls compare against them. If the first
		/// load had no primary email, the baseline stays null and is taken at the next load
		/// instead. For example, baseline "a@x" and a reload giving "b@x" set EmailHasChanged to
		/// true.
		/// </summary>
		private void TrackChanges()
		{
			if (originalPrimaryEmail == null)
			{
				originalPrimaryEmail = PrimaryEmail;
			}
			else
			{
				EmailHasChanged = originalPrimaryEmail != primaryEmail;
			}
			if (originalMobilePhone == null)
			{
				originalMobilePhone = MobilePhone;
			}
			else
			{
				// Each load assigns a fresh clone, so this compares through PhoneDetails.Equals
				// rather than by reference.
				MobilePhoneNumberHasChanged = !originalMobilePhone.Equals(MobilePhone);
			}
		}

		private void AddNewEmail(Action onAdded)
		{
			// When a primary editor already exists, nothing is created and onAdded is not invoked.
			if (PrimaryEmailViewModel != null)
			{
				return;
			}
			PrimaryEmailViewModel = new ContactEmailEditor(contactApi, contactDetails, dialogService, loggingService, membershipService, analyticsTracker, mainThreadDispatcher);
			// The new editor starts from an empty EmailDetails under Option1, the primary
			// position, and PrimaryEmail itself is left unchanged.
			PrimaryEmailViewModel.InitData(new ContactNavigationState<EmailDetails>
			{
				ContactPosition = PaymentMode.Option1,
				Contact = new EmailDetails(),
				PersonId = selectedPerson?.PersonId ?? 0L
			});
			onAdded?.Invoke();
		}

		private void InlineDeleteAlternateEmail()
		{
			// Deletes at once without the confirmation dialog, and does nothing when there is no
			// alternate editor.
			ContactEmailEditor editor = AlternateEmailViewModel;
			if (editor != null)
			{
				editor.DeleteCommand.Execute(null);
			}
		}

		private void ShowDeleteAlternateEmailDialog()
		{
			((IDialogService)dialogService.Value).ShowMessage(AppResources.AlternateEmailRemoveLabel, AppResources.DeleteAlternateAlertTitle, AppResources.Yes, AppResources.No, OnDeleteAlternateEmailConfirmed);
		}

		private void LogSmsNotificationsEvent()
		{
			analyticsTracker.Value.LogEvent(SmsNotificationsEnabled ? AnalyticsEvents.SmsNotificationsOn : AnalyticsEvents.SmsNotificationsOff);
		}

		/// <summary>
		/// This is async void so it fits the Action&lt;bool&gt; that RelayCommand&lt;bool&gt;
		/// takes, and the command does not await it. The mobile variant below works the same way.
		/// </summary>
		private async void UpdateSignInEmail(bool accepted)
		{
			await UpdateAccountAsync(AccountManageAction.UpdateEmail, accepted);
		}

		private async void UpdateSignInMobile(bool accepted)
		{
			await UpdateAccountAsync(AccountManageAction.UpdateMobile, accepted);
		}

		private async Task UpdateAccountAsync(AccountManageAction action, bool accepted)
		{
			// The prompt result is logged before anything else. When accepted is false, the
			// account management flow does not start.
			analyticsTracker.Value.LogEvent(AnalyticsEvents.AccountManagementPrompt, new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>(AnalyticsEvents.ActionKey, action.ToString()),
				new KeyValuePair<string, string>(AnalyticsEvents.ResultKey, accepted ? "Accept" : "Cancel")
			});
			if (!accepted)
			{
				return;
			}
			// Any exception from showing the wait indicator or from the flow is logged and turned
			// into a failed result instead of being rethrown.
			bool succeeded = true;
			try
			{
				try
				{
					await dialogService.Value.ShowWaitAsync();
					await accountManagementFlow.Value.StartAccountManagementActivityAsync(action);
				}
				catch (Exception exception)
				{
					succeeded = false;
					await loggingService.Value.LogHandledExceptionAsync(exception);
				}
			}
			finally
			{
				// The wait indicator is dismissed before the technical issues dialog is shown, so
				// the two are never on screen together.
				await dialogService.Value.DismissWaitAsync();
			}
			if (!succeeded)
			{
				await dialogService.Value.ShowTechnicalIssuesDialogAsync();
			}
		}

		private async Task ShowWaitIndicatorAsync()
		{
			await dialogService.Value.ShowWaitAsync();
		}

		/// <summary>
		/// Kept as a separate Task-returning method so OnRefreshRequested can pass it to Task.Run.
		/// </summary>
		private async Task ReloadMembersAsync()
		{
			await RefreshMembersAsync();
		}

		/// <summary>
		/// Must run on the main thread because it changes the bound collection; ClearMembers
		/// dispatches it there.
		/// </summary>
		private void ResetMembers()
		{
			Members.Clear();
			SelectedPerson = null;
		}

		private void OnDeleteAlternateEmailConfirmed(bool confirmed)
		{
			// A declined dialog leaves the alternate email as it is; a confirmed one runs the
			// editor's own delete command.
			if (confirmed)
			{
				AlternateEmailViewModel.DeleteCommand.Execute(null);
			}
		}
	}
}
