/*
 * Edits one phone number of a contact: a mobile number (Option1), a home number (Option2) or an
 * alternate number that can only be deleted (Option3), as chosen by ContactPosition. InitData
 * loads the number and country codes, sets the screen texts for the position and registers
 * PhoneNumber validation. Saving and deleting send the contact through the injected contact API.
 * The after-save and after-delete hooks then update the shared IContactDetails object, which also
 * drives CanDelete, the duplicate check and the prefill of a home number.
 */
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.MyContact.Models;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using System.Linq.Expressions;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using System.Text.RegularExpressions;

namespace App.Claims;

/// <summary>
/// Represents VM for PhoneNumberViewModel.
/// </summary>
public sealed class PhoneNumberViewModel : ContactEditorBase<PhoneNumberViewModel, PhoneDetails>
{
    /// <summary>
    /// Defines the settings key of the phone screen.
    /// </summary>
    public const string PhoneSettingsKey = "settings.phone";
    /// <summary>
    /// Fallback country and ISD codes that InitData uses when the contact has none.
    /// </summary>
    private const string AUCOUNTRY = "AU";
    private const string AUCODE = "61";
    /// <summary>
    /// Mobile screen (Option1) validates against this pattern; home screen (Option2) uses the
    /// lenient pattern below.
    /// </summary>
    private static readonly Lazy<Regex> InvalidMobileRegex = new Lazy<Regex>(() => new Regex(RegexExpression.MobileNumberPattern));
    /// <summary>
    /// Static and lazy, so each regex is built once, on the first validation that needs it, and
    /// then shared by every instance.
    /// </summary>
    private static readonly Lazy<Regex> InvalidDonCareRegex = new Lazy<Regex>(() => new Regex(RegexExpression.MobileNumberDonTCarePattern));
    private readonly Lazy<IAnalyticsTracker> _analyticsTracker;
    private readonly Lazy<IContactDetails> _addressViewmodel;
    private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
    private string _countryCode;
    private string _countryIsdCode;
    private string _phoneNumber;
    private string _pageTitle;
    private string _phoneDescriptionText;
    private string _inputPlaceHolderText;
    private string _actionButtonText;
    private bool _isUnknown;

    /// <summary>
    /// Initializes a new instance of the <see cref="PhoneNumberViewModel"/> class.
    /// </summary>
    /// <param name="contactApi">contact api instance.</param>
    /// <param name="addressViewmodel">contact details instance.</param>
    /// <param name="dialogService">dialog service instance.</param>
    /// <param name="loggingService">logging service instance.</param>
    /// <param name="analyticsTracker">analytics tracker instance.</param>
    /// <param name="membershipService">membership service instance.</param>
    /// <param name="mainThreadDispatcher">main thread dispatcher instance.</param>
    public PhoneNumberViewModel(Lazy<IContactApi> contactApi, Lazy<IContactDetails> addressViewmodel, Lazy<IExtendedDialogService> dialogService, Lazy<ILoggingService> loggingService, Lazy<IAnalyticsTracker> analyticsTracker, Lazy<MembershipService> membershipService, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        : base(contactApi, dialogService, loggingService, membershipService, mainThreadDispatcher)
    {
        _mainThreadDispatcher = mainThreadDispatcher;
        _addressViewmodel = addressViewmodel;
        _analyticsTracker = analyticsTracker;
        // PhoneNumber is still null here, so only ContactPosition and the shared address data
        // decide whether a prefill happens; InitData later assigns PhoneNumber from the contact
        // unconditionally, which replaces any prefill.
        AddDefaultAustralianNumber();
    }

    /// <inheritdoc/>
    public override bool CanDelete
    {
        get
        {
            // On the home screen, deletion is blocked while the shared contact details hold no
            // mobile number, whatever the base class allows.
            if (ContactPosition == PaymentMode.Option2)
            {
                if (_addressViewmodel.Value.MobilePhone == null)
                {
                    return false;
                }
            }

            return base.CanDelete;
        }
    }

    /// <summary>
    /// Gets or sets the country code.
    /// </summary>
    public string CountryCode
    {
        get => _countryCode;
        set
        {
            // Changes are logged only when SetProperty reports a real change, so assigning the
            // same code again logs nothing.
            if (SetProperty(ref _countryCode, value))
            {
                OnPropertyChanged();
                LogChanges(nameof(CountryCode));
            }
        }
    }

    /// <summary>
    /// Gets or sets the country isd code.
    /// </summary>
    public string CountryIsdCode
    {
        get => _countryIsdCode;
        set
        {
            // CountryIsdCode is logged through LogChanges like CountryCode, unlike PhoneNumber,
            // which only raises the change notification.
            if (SetProperty(ref _countryIsdCode, value))
            {
                OnPropertyChanged();
                LogChanges(nameof(CountryIsdCode));
            }
        }
    }

    /// <summary>
    /// Gets or sets the phone number.
    /// </summary>
    public string PhoneNumber
    {
        get => _phoneNumber;
        set
        {
            if (SetProperty(ref _phoneNumber, value))
            {
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the page title.
    /// </summary>
    public string PageTitle
    {
        get => _pageTitle;
        private set => SetProperty(ref _pageTitle, value);
    }

    /// <summary>
    /// Gets the input place holder text.
    /// </summary>
    public string InputPlaceHolderText
    {
        get => _inputPlaceHolderText;
        private set => SetProperty(ref _inputPlaceHolderText, value);
    }

    /// <summary>
    /// Gets the phone description text.
    /// </summary>
    public string PhoneDescriptionText
    {
        get => _phoneDescriptionText;
        private set => SetProperty(ref _phoneDescriptionText, value);
    }

    /// <summary>
    /// Gets the action button text.
    /// </summary>
    public string ActionButtonText
    {
        get => _actionButtonText;
        private set => SetProperty(ref _actionButtonText, value);
    }

    /// <summary>
    /// Gets a value indicating whether it is unknown.
    /// </summary>
    public bool IsUnknown
    {
        get => _isUnknown;
        private set => SetProperty(ref _isUnknown, value);
    }

    /// <inheritdoc/>
    public override bool IsDirty => !string.Equals(Contact?.CountryIsdCode + @"-" + Contact?.PhoneNumber, CountryIsdCode + @"-" + PhoneNumber, StringComparison.InvariantCultureIgnoreCase);

    /// <inheritdoc/>
    public override void InitData(ContactNavigationState<PhoneDetails> contactAddEditModel)
    {
        // A null navigation state or contact yields a null number, country AUCOUNTRY, ISD code
        // AUCODE and IsUnknown false.
        var contact = contactAddEditModel?.Contact;
        PhoneNumber = contact?.PhoneNumber;
        CountryCode = contact?.CountryCode ?? AUCOUNTRY;
        CountryIsdCode = contact?.CountryIsdCode ?? AUCODE;
        IsUnknown = contact?.IsUnknown ?? false;

        // Adds WHATSNEXT_PREFIX to the ISD code only when it is missing, so calling InitData again
        // does not add it twice.
        if (!CountryIsdCode.Contains(ConstantStrings.WHATSNEXT_PREFIX))
        {
            CountryIsdCode = ConstantStrings.WHATSNEXT_PREFIX + CountryIsdCode;
        }

        // The fields are filled before the base call, and the switch below reads ContactPosition
        // only after it.
        base.InitData(contactAddEditModel);

        switch (ContactPosition)
        {
            case PaymentMode.Option1:
                PageTitle = AppResources.PhoneNumberMobileTitle;
                InputPlaceHolderText = AppResources.PhoneNumberPlaceholderMobileText;
                PhoneDescriptionText = string.Empty;
                ActionButtonText = AppResources.SaveText;
                LogNavigation(StringTable.Text060);
                break;
            case PaymentMode.Option2:
                PageTitle = AppResources.PhoneNumberHomeTitle;
                ActionButtonText = AppResources.SaveText;
                InputPlaceHolderText = AppResources.PhoneNumberPlaceholderHomeText;
                PhoneDescriptionText = AppResources.PhoneNumberOneNumberReplaceText;
                LogNavigation(StringTable.Text061);
                break;
            // The alternate screen is delete-only, so its button reads Delete and it keeps
            // whatever InputPlaceHolderText already holds; any position not listed leaves all four
            // texts unchanged.
            case PaymentMode.Option3:
                PageTitle = AppResources.PhoneNumberAlternateTitle;
                PhoneDescriptionText = AppResources.PhoneNumberOneNumberRemoveText;
                ActionButtonText = AppResources.Delete;
                LogNavigation(StringTable.Text062);
                break;
            default:
                break;
        }

        // The rule is keyed to PhoneNumber and shows SettingsUpdatePhoneNumberError when
        // ValidatePhonenumber returns false.
        Expression<Func<PhoneNumberViewModel, object>> propertyLambda = c => c.PhoneNumber;
        this.AddValidation(propertyLambda, (instance) =>
        {
            return ValidatePhonenumber(instance);
        }, AppResources.SettingsUpdatePhoneNumberError);

        OnPropertyChanged();
    }

    /// <inheritdoc/>
    protected override async Task OnSaveAsync(Action successAction)
    {
        LogSaveChanges();
        // An existing contact is edited in place; without one, a new PhoneDetails marked as not
        // inferred is created.
        var contactModel = Contact ?? new PhoneDetails
        {
            IsInferred = false
        };
        // Only the mobile screen saves as MobileNumber with a Phone locator; every other position
        // saves as HomeNumber with a PostalAddress locator.
        contactModel.ContactType = ContactPosition == PaymentMode.Option1 ? PersonContactType.MobileNumber : PersonContactType.HomeNumber;
        contactModel.LocatorType = ContactPosition == PaymentMode.Option1 ? LocatorType.Phone : LocatorType.PostalAddress;
        // The number is stored without WHATSNEXT_PREFIX, while CountryIsdCode is stored as it
        // stands, prefix included.
        contactModel.PhoneNumber = PhoneNumber.Replace(ConstantStrings.WHATSNEXT_PREFIX, string.Empty);
        contactModel.IsUnknown = false;
        contactModel.IsCleared = false;
        contactModel.IsVerified = true;
        contactModel.CountryCode = CountryCode;
        contactModel.CountryIsdCode = CountryIsdCode;
        contactModel.IsValid = true;
        var phoneModel = await ContactApi.Value.SubmitPhoneNumberRequestAsync(PersonId, contactModel, CancellationToken.None);
        // CompleteSaveAsync runs only when ProcessContactResponseAsync accepts the API response,
        // so the success action is skipped after a rejected save.
        if (await ProcessContactResponseAsync(contactModel, phoneModel))
        {
            await CompleteSaveAsync(successAction, null);
        }
    }

    /// <inheritdoc/>
    protected override Task OnAfterSaveAsync()
    {
        // Copies the saved contact into the shared contact details so other screens see it; an
        // alternate number is never written back here.
        switch (ContactPosition)
        {
            case PaymentMode.Option1:
                _addressViewmodel.Value.MobilePhone = Contact;
                break;
            case PaymentMode.Option2:
                _addressViewmodel.Value.HomePhone = Contact;
                break;
            default:
                break;
        }

        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    protected override async Task OnAfterDeleteAsync()
    {
        // The home and alternate screens call DeleteAsync on the shared details with different
        // reasons (UserRequested and Expired); the mobile screen calls nothing after a delete.
        switch (ContactPosition)
        {
            case PaymentMode.Option2:
                await _addressViewmodel.Value.DeleteAsync(DeleteReason.UserRequested);
                break;
            case PaymentMode.Option3:
                await _addressViewmodel.Value.DeleteAsync(DeleteReason.Expired);
                break;
            default:
                break;
        }
    }

    /// <inheritdoc/>
    protected override async Task OnDeleteAsync(Action successAction)
    {
        // An alternate number is removed outright by its id; without an id the method returns with
        // no API call, no analytics event and no completion callback.
        if (ContactPosition == PaymentMode.Option3)
        {
            if (!Contact.ContactId.HasValue)
            {
                return;
            }

            LogDeleteChanges();
            await ContactApi.Value.DeleteContactAsync(Contact.ContactId.Value, CancellationToken.None);
            await CompleteDeleteAsync(successAction, null);
            return;
        }

        // Home and mobile numbers are not deleted by id: the contact is marked IsCleared and
        // submitted again through the same request used for saving. Contact must be non-null on
        // this path.
        LogDeleteChanges();
        Contact.IsCleared = true;
        var phoneModel = await ContactApi.Value.SubmitPhoneNumberRequestAsync(PersonId, Contact, CancellationToken.None);
        if (await ProcessContactResponseAsync(Contact, phoneModel))
        {
            await CompleteDeleteAsync(successAction, null);
        }
    }

    /// <inheritdoc/>
    protected override async Task<bool> CheckDuplicateAsync()
    {
        // With no alternate, home or mobile number on file there is nothing to compare, and the
        // method reports no duplicate.
        string altPhone = _addressViewmodel?.Value.AlternatePhone?.FormattedNumber;
        if (!string.IsNullOrEmpty(altPhone) || !string.IsNullOrEmpty(_addressViewmodel?.Value.HomePhone?.FormattedNumber) || !string.IsNullOrEmpty(_addressViewmodel?.Value.MobilePhone?.FormattedNumber))
        {
            // Builds the number in the form FormattedNumber is compared against, for example the
            // formatted ISD code, then MyContactsHelper.WHATSNEXT_PREFIX, then the typed digits.
            string number = PhoneFormatter.FormatCountryCode(CountryIsdCode) + MyContactsHelper.WHATSNEXT_PREFIX + PhoneNumber;
            bool altPhoneNumber = _addressViewmodel?.Value.AlternatePhone?.FormattedNumber?.Equals(number) == true;
            bool homeNumber = _addressViewmodel?.Value.HomePhone?.FormattedNumber?.Equals(number) == true;
            bool mobileNumber = _addressViewmodel?.Value.MobilePhone?.FormattedNumber?.Equals(number) == true;
            // Returns false when the number matches none of the three stored numbers.
            if (!altPhoneNumber && !homeNumber && !mobileNumber)
            {
                return false;
            }

            string duplicateContactErrorMessage = string.Empty;
            // Only a match with the alternate number counts as a duplicate, and only on the mobile
            // or home screen; a match with the home or mobile number alone leaves the message
            // empty and returns false.
            if (ContactPosition == PaymentMode.Option1 && altPhoneNumber)
            {
                duplicateContactErrorMessage = AppResources.DuplicateMobileNumberError;
            }

            if (ContactPosition == PaymentMode.Option2 && altPhoneNumber)
            {
                duplicateContactErrorMessage = AppResources.DuplicateHomeNumberError;
            }

            // Returning true tells the caller a duplicate was found; the error dialog has already
            // been shown through WaitIndicator cast to IDialogService.
            if (!string.IsNullOrEmpty(duplicateContactErrorMessage))
            {
                ((IDialogService)WaitIndicator.Value).ShowError(duplicateContactErrorMessage, AppResources.DuplicateContactErrorTitle, AppResources.OkButton, null);
                return true;
            }
        }

        return false;
    }

    private void AddDefaultAustralianNumber()
    {
        // The prefill applies only to an empty home number and only when the shared details have a
        // non-null StandardAddresses collection.
        if (PhoneNumber == null && ContactPosition == PaymentMode.Option2 && _addressViewmodel?.Value.StandardAddresses != null)
        {
            // The residential address takes priority; the postal address is used only when no
            // residential address exists.
            if (_addressViewmodel?.Value.ResidentialAddress != null)
            {
                PhoneNumber = ClaimValidator.GetCodeDescription(_addressViewmodel?.Value.ResidentialAddress.State);
                return;
            }

            if (_addressViewmodel?.Value.PostalAddress != null)
            {
                PhoneNumber = ClaimValidator.GetCodeDescription(_addressViewmodel?.Value.PostalAddress.State);
            }
        }
    }

    private bool ValidatePhonenumber(PhoneNumberViewModel instance)
    {
        // A null, empty or whitespace-only number always fails.
        if (string.IsNullOrWhiteSpace(instance.PhoneNumber))
        {
            return false;
        }

        string countryCode = instance.CountryIsdCode;
        // The prefix is stripped only when the code contains a '+', and then from the instance's
        // CountryIsdCode, which yields the bare code to compare.
        if (countryCode?.Contains('+') == true)
        {
            countryCode = instance.CountryIsdCode.Replace(MyContactsHelper.WHATSNEXT_PREFIX, string.Empty);
        }

        // Numbers with any ISD code other than the Australian one pass without a pattern check.
        if (countryCode != ConstantStrings.AUSTRALIAN_ISD_Code)
        {
            return true;
        }

        // Australian numbers use the strict mobile pattern on the mobile screen and the lenient
        // pattern on every other screen, and are matched with WHATSNEXT_PREFIX removed.
        var regex = instance.ContactPosition == PaymentMode.Option1 ? InvalidMobileRegex : InvalidDonCareRegex;
        return regex.Value.IsMatch(instance.PhoneNumber.Replace(ConstantStrings.WHATSNEXT_PREFIX, ""));
    }

    private void LogNavigation(string value)
    {
        // Navigation events pass true as the third LogEvent argument, while the save and delete
        // events below pass false.
        _analyticsTracker.Value.LogEvent(value, null, true, false, null);
    }

    private void LogSaveChanges()
    {
        // Every position except Option1 logs the home-number save event, matching how OnSaveAsync
        // sets the contact type.
        var eventName = ContactPosition == PaymentMode.Option1 ? AnalyticsEvents.MOBILENUMBER : AnalyticsEvents.HOMENUMBER;
        _analyticsTracker.Value.LogEvent(eventName, null, false, false, null);
    }

    private void LogDeleteChanges()
    {
        // Only Option2 logs DELETEHOMENUMBER; Option1 and Option3 both log DELETEMOBILENUMBER.
        var eventName = ContactPosition == PaymentMode.Option2 ? AnalyticsEvents.DELETEHOMENUMBER : AnalyticsEvents.DELETEMOBILENUMBER;
        _analyticsTracker.Value.LogEvent(eventName, null, false, false, null);
    }
}
