/*
 * Edits a single phone number contact whose role comes from the base class's ContactPosition:
 * mobile (Available), home (Limited) or alternate (Unavailable). InitData copies the contact into
 * the editable properties, adds a leading plus to the ISD code, sets the page texts for the role
 * and registers the PhoneNumber validation rule. Saving fills in a new or existing PhoneNumber2
 * and submits it through the contact API, and the after-save hook stores the contact on the shared
 * IPersonContactInfo. Deleting removes an alternate number by id, or submits other numbers flagged
 * as cleared. CheckDuplicateAsync blocks a number that matches the stored alternate phone.
 */
using System;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Shared;
using LocatorType = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact.LocatorType;

namespace App.Claims
{
    public sealed class PhoneNumberViewModel : ContactEditorBase<PhoneNumberViewModel, PhoneNumber2>
    {
        public const string SettingsPhoneKey = "settings.phone";

        private const string AustraliaIsdCountryCode = "AU";
        private const string AustraliaPhoneIsdCode = "61";

        /// <summary>
        /// Both patterns are built on first use; ValidatePhoneNumber uses the area-code pattern for
        /// mobiles and this one for the other roles.
        /// </summary>
        private static readonly Lazy<Regex> PhoneValidationRegex = new Lazy<Regex>(() => new Regex(RegexPattern.AustraliaPhone));

        private static readonly Lazy<Regex> PhoneWithAreaCodeValidationRegex =
            new Lazy<Regex>(() => new Regex(RegexPattern.AustraliaPhoneWithAreaCode));

        private readonly Lazy<IAnalyticsService> tealiumService;

        private readonly Lazy<IPersonContactInfo> userContactInfo;

        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        private string countryCode;
        private string countryIsdCode;

        private string phoneNumber;

        private string phoneName;
        private string inputPlaceHolderText;
        private string phoneDescriptionText;
        private string actionButtonText;
        private bool isUnknown;

        public PhoneNumberViewModel(
            Lazy<IContactApi> contactApi,
            Lazy<IPersonContactInfo> userContactInfo,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IAnalyticsService> tealiumService,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
            : base(contactApi, userFeedbackService, exceptionLogger, membershipSession, mainThreadDispatcher)
        {
            this.tealiumService = tealiumService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.userContactInfo = userContactInfo;
            // Runs before InitData, so PhoneNumber is still null here. InitData later overwrites
            // PhoneNumber with the contact's number, even when that number is null.
            FormatPhoneNumberFallback();
        }

        /// <summary>
        /// In the Limited role, deleting needs a stored mobile phone. Other roles depend only on
        /// the base rule.
        /// </summary>
        public override bool CanDelete => (ContactPosition != Availability2.Limited || this.userContactInfo.Value.MobilePhone != null)
                                          && base.CanDelete;

        public string CountryCode
        {
            get => countryCode;
            set
            {
                // When SetProperty reports a change, PhoneNumber is validated again, because
                // ValidatePhoneNumber checks the ISD code.
                if (SetProperty(ref countryCode, value))
                {
                    OnPropertyChanged(nameof(CountryCode));
                    ValidateFieldName(nameof(PhoneNumber));
                }
            }
        }

        public string CountryIsdCode
        {
            get => countryIsdCode;
            set
            {
                // Same as CountryCode: a changed ISD code can change whether the Australian
                // patterns apply, so PhoneNumber is validated again.
                if (SetProperty(ref countryIsdCode, value))
                {
                    OnPropertyChanged(nameof(CountryIsdCode));
                    ValidateFieldName(nameof(PhoneNumber));
                }
            }
        }

        public string PhoneNumber
        {
            get => phoneNumber;
            set
            {
                if (SetProperty(ref phoneNumber, value))
                {
                    OnPropertyChanged(nameof(PhoneNumber));
                }
            }
        }

        public string PageTitle { get => phoneName; private set => SetProperty(ref phoneName, value); }

        public string InputPlaceHolderText { get => inputPlaceHolderText; private set => SetProperty(ref inputPlaceHolderText, value); }

        public string PhoneDescriptionText { get => phoneDescriptionText; private set => SetProperty(ref phoneDescriptionText, value); }

        public string ActionButtonText { get => actionButtonText; private set => SetProperty(ref actionButtonText, value); }

        public bool IsUnknown { get => isUnknown; private set => SetProperty(ref isUnknown, value); }

        /// <summary>
        /// Compares "isd-number" strings without regard to case, and spaces are not removed. For
        /// example, stored "+61"/"0412345678" against edited "0412 345 678" counts as dirty. With
        /// no contact the left side is just "-", so a fresh form showing "+61" is already dirty.
        /// </summary>
        public override bool IsDirty =>
            !string.Equals(Contact?.CountryIsdCode + "-" + Contact?.PhoneNumber, CountryIsdCode + "-" + PhoneNumber,
                StringComparison.InvariantCultureIgnoreCase);

        public override void InitData(ContactSelection<PhoneNumber2> contactCard)
        {
            var contact = contactCard?.Contact;
            PhoneNumber = contact?.PhoneNumber;
            // With no contact, the fields default to Australia: country "AU" and ISD "61".
            CountryCode = contact?.CountryCode ?? AustraliaIsdCountryCode;
            CountryIsdCode = contact?.CountryIsdCode ?? AustraliaPhoneIsdCode;
            IsUnknown = contact?.IsUnknown ?? false;

            // A code that already contains a plus anywhere is left alone; "61" becomes "+61".
            if (!CountryIsdCode.Contains("+"))
            {
                CountryIsdCode = $"+{CountryIsdCode}";
            }

            // The base call runs after the local fields are set, and ContactPosition is read only
            // after it returns.
            base.InitData(contactCard);

            // Positions with no case here leave the texts unchanged. Unavailable sets no
            // placeholder, because that page only deletes.
            switch (ContactPosition)
            {
                case Availability2.Available:
                    PageTitle = AppResources.PhoneNumberMobileTitle;
                    ActionButtonText = AppResources.SaveText;
                    InputPlaceHolderText = AppResources.PhoneNumberPlaceholderMobileText;
                    LogAnalyticsEvent(StringTable2.Text059);
                    PhoneDescriptionText = string.Empty;
                    break;
                case Availability2.Limited:
                    PageTitle = AppResources.PhoneNumberHomeTitle;
                    ActionButtonText = AppResources.SaveText;
                    InputPlaceHolderText = AppResources.PhoneNumberPlaceholderHomeText;
                    PhoneDescriptionText = AppResources.PhoneNumberOneNumberReplaceText;
                    LogAnalyticsEvent(StringTable2.Text060);
                    break;
                case Availability2.Unavailable:
                    PageTitle = AppResources.PhoneNumberAlternateTitle;
                    ActionButtonText = AppResources.Delete;
                    LogAnalyticsEvent(StringTable2.Text061);
                    PhoneDescriptionText = AppResources.PhoneNumberOneNumberRemoveText;
                    break;
            }

            Expression<Func<PhoneNumberViewModel, object>> propSelector = (PhoneNumberViewModel viewModel) => viewModel.PhoneNumber;

            // The rule ties ValidatePhoneNumber to PhoneNumber, with the shown error text.
            AddRule(propSelector, ValidatePhoneNumber, AppResources.SettingsUpdatePhoneNumberError);

            OnPropertyChanged(nameof(PageTitle));
        }

        protected override async Task OnSaveAsync(Action navigationAction)
        {
            // A missing contact is replaced by a new PhoneNumber2 that is not inferred. The fields
            // below are set the same way for new and existing contacts.
            var contact = Contact;
            LogAnalyticsSaveEvent();

            if (contact == null)
            {
                contact = new PhoneNumber2 { IsInferred = false };
            }

            // Only Available maps to mobile; Limited and Unavailable are both saved as home
            // landlines.
            contact.ContactType = ContactPosition == Availability2.Available
                ? PersonContactType.Mobile
                : PersonContactType.LandlineHome;
            contact.LocatorType = ContactPosition == Availability2.Available
                ? LocatorType.MobileNumber
                : LocatorType.LandlineNumber;
            contact.CountryCode = CountryCode;
            contact.CountryIsdCode = CountryIsdCode;
            // Spaces are removed before sending, e.g. "0412 345 678" becomes "0412345678".
            contact.PhoneNumber = PhoneNumber.Replace(" ", "");
            contact.IsVerified = true;
            contact.IsCleared = false;
            contact.IsValid = true;
            contact.IsUnknown = false;

            var result = await ContactApi.Value.SubmitPhoneNumberRequestAsync(PersonId, contact, CancellationToken.None);

            // If applying the response fails, the method returns before RunAfterSaveAsync, so
            // navigationAction is not passed on.
            if (!await ApplyContactResponseAsync(contact, result))
            {
                return;
            }

            await RunAfterSaveAsync(navigationAction, null);
        }

        /// <summary>
        /// Stores the Contact property, not the local variable from OnSaveAsync, on the shared
        /// contact info. An Unavailable (alternate) number is not stored here.
        /// </summary>
        protected override Task OnAfterSaveAsync()
        {
            switch (ContactPosition)
            {
                case Availability2.Available:
                    this.userContactInfo.Value.MobilePhone = Contact;
                    break;

                case Availability2.Limited:
                    this.userContactInfo.Value.HomePhone = Contact;
                    break;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Maps the role to a local DeleteAsync call. Available has no case, so nothing is removed
        /// locally for a mobile.
        /// </summary>
        protected override async Task OnAfterDeleteAsync()
        {
            switch (ContactPosition)
            {
                case Availability2.Limited:
                    await this.userContactInfo.Value.DeleteAsync(ContactType.Email);
                    break;

                case Availability2.Unavailable:
                    await this.userContactInfo.Value.DeleteAsync(ContactType.Phone);
                    break;
            }
        }

        /// <summary>
        /// An alternate number is deleted by id. Other roles are "deleted" by submitting the
        /// contact again with IsCleared set, through the same API call that OnSaveAsync uses.
        /// </summary>
        protected override async Task OnDeleteAsync(Action navigationAction)
        {
            if (ContactPosition == Availability2.Unavailable)
            {
                // Without an id the method returns quietly, with no analytics event, API call or
                // navigation.
                if (!Contact.ContactId.HasValue)
                {
                    return;
                }

                LogAnalyticsCancelEvent();
                await ContactApi.Value.DeleteContactAsync(Contact.ContactId.Value, CancellationToken.None);
                await RunAfterDeleteAsync(navigationAction, null);
                return;
            }

            LogAnalyticsCancelEvent();
            Contact.IsCleared = true;

            var result = await ContactApi.Value.SubmitPhoneNumberRequestAsync(PersonId, Contact, CancellationToken.None);

            // A failed response stops the method before the after-delete step and navigation.
            if (!await ApplyContactResponseAsync(Contact, result))
            {
                return;
            }

            await RunAfterDeleteAsync(navigationAction, null);
        }

        /// <summary>
        /// Returns true only after showing a duplicate error dialog; a false result lets the caller
        /// go on.
        /// </summary>
        protected override async Task<bool> CheckDuplicateAsync()
        {
            var contact = this.userContactInfo;

            // When none of the three stored phones has a formatted number, there is nothing to
            // compare against.
            if (string.IsNullOrEmpty(contact?.Value.AlternatePhone?.FormattedNumber) &&
                string.IsNullOrEmpty(contact?.Value.HomePhone?.FormattedNumber) &&
                string.IsNullOrEmpty(contact?.Value.MobilePhone?.FormattedNumber))
            {
                return false;
            }

            // Builds the text that is compared: the part of CountryIsdCode before any parenthesis,
            // a space, then PhoneNumber as typed.
            var fullNumberWithISD = TextFormatter.GetTextBeforeParenthesis(CountryIsdCode) + " " + PhoneNumber;

            // Each result is a nullable bool that is null when that phone or its text is missing.
            // The comparison is exact and case-sensitive.
            var isAlternateNumberChange = contact?.Value.AlternatePhone?.FormattedNumber?.Equals(fullNumberWithISD);
            var isHomeNumberChange = contact?.Value.HomePhone?.FormattedNumber?.Equals(fullNumberWithISD);
            var isMobileNumberChange = contact?.Value.MobilePhone?.FormattedNumber?.Equals(fullNumberWithISD);

            // A null result counts as "no match" because each check tests for != true.
            if (isAlternateNumberChange != true && isHomeNumberChange != true && isMobileNumberChange != true)
            {
                return false;
            }

            var message = string.Empty;
            // Only a match with the alternate phone gives a message. Matches with the home or
            // mobile phone, or any match in the Unavailable role, end in the false return below.
            if (ContactPosition == Availability2.Available && isAlternateNumberChange == true)
            {
                message = AppResources.DuplicateMobileNumberError;
            }
            else if (ContactPosition == Availability2.Limited && isAlternateNumberChange == true)
            {
                message = AppResources.DuplicateHomeNumberError;
            }

            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            Dialogs.Value.ShowError(message, AppResources.DuplicateContactErrorTitle, AppResources.OkButton, null);
            return true;
        }

        private void FormatPhoneNumberFallback()
        {
            // Acts only when no number is set and the role is Limited.
            if (PhoneNumber != null || ContactPosition != Availability2.Limited)
            {
                return;
            }

            // StandardAddresses is only checked for null; the residential and postal addresses are
            // read on their own.
            var addressAvailable = userContactInfo?.Value.StandardAddresses;

            if (addressAvailable == null)
            {
                return;
            }

            // The residential address is preferred over the postal address. PhoneNumber is set to
            // GetInsurerName's result for that address's state.
            if (userContactInfo?.Value.ResidentialAddress != null)
            {
                PhoneNumber = CodeRangeChecker.GetInsurerName(userContactInfo?.Value.ResidentialAddress.State);
            }
            else if (userContactInfo?.Value.PostalAddress != null)
            {
                PhoneNumber = CodeRangeChecker.GetInsurerName(userContactInfo?.Value.PostalAddress.State);
            }
        }

        private bool ValidatePhoneNumber(PhoneNumberViewModel viewModel)
        {
            // Null, empty or whitespace numbers always fail.
            if (string.IsNullOrWhiteSpace(viewModel.PhoneNumber))
            {
                return false;
            }

            // Non-Australian numbers pass without a pattern check. For example, "+64" becomes
            // "64", which is not "61", so the result is true. A null ISD code also passes.
            if ((viewModel.CountryIsdCode?.Contains('+') == true
                ? viewModel.CountryIsdCode.Replace("+", string.Empty)
                : viewModel.CountryIsdCode) != AustraliaPhoneIsdCode)
            {
                return true;
            }

            // For "+61", spaces are removed first. Then Available numbers must match the area-code
            // pattern and the other roles the plain pattern.
            return (viewModel.ContactPosition == Availability2.Available
                ? PhoneWithAreaCodeValidationRegex
                : PhoneValidationRegex).Value.IsMatch(viewModel.PhoneNumber.Replace(" ", ""));
        }

        private void LogAnalyticsEvent(string tappedElement)
        {
            // Used for page-view events from InitData. It passes true as the third argument, where
            // the save and cancel events pass false.
            tealiumService.Value.LogEvent(tappedElement, null, true, false, null);
        }

        private void LogAnalyticsSaveEvent()
        {
            // Available logs one save key; Limited and Unavailable share the other.
            tealiumService.Value.LogEvent(
                ContactPosition == Availability2.Available
                    ? StringTable.Text234
                    : StringTable.Text235,
                null,
                false,
                false,
                null);
        }

        private void LogAnalyticsCancelEvent()
        {
            // Here Limited has its own key, and Available and Unavailable share the other, unlike
            // the split used for save events.
            tealiumService.Value.LogEvent(ContactPosition == Availability2.Limited
                ? StringTable.Text236
                : StringTable.Text237,
                null,
                false,
                false,
                null);
        }
    }
}
