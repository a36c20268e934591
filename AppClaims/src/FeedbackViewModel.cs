using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Enums;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Bravavel.Mobile.MyBravavel.Mobile.Presentation.Base;
using Bravavel.Mobile.MyBravavel.Mobile.Services.Core;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
  /// <summary>
  /// View model containing app and device diagnostics.
  /// </summary>
  public sealed class FeedbackViewModel : ValidatableModel<FeedbackViewModel>
  {
    /// <summary>
    /// The feedback key.
    /// </summary>
    public const string FeedbackKey = "feedback";

    private readonly Lazy<IUserFeedbackService> _snackBarService;
    private readonly Lazy<IContactApi> _contactApiService;
    private readonly Lazy<IMembershipSession> _loginService;
    private readonly Lazy<INavigationService> _navigation;
    private readonly Lazy<IExceptionLogger> _exceptionLogger;
    private readonly Lazy<IDeviceService> _deviceDetailsService;
    private readonly Lazy<IConfigurationService> _configurationService;
    private readonly Lazy<IAnalyticsService> _analyticsService;

    /// <summary>
    /// Serialises SendFeedbackAsync so a second tap on Send waits for the first report to finish
    /// instead of posting a duplicate.
    /// </summary>
    private readonly AsyncLock _asyncLock = new AsyncLock();
    /// <summary>
    /// Held by LoadDiagnosticInfoAsync while DiagnosticInfo is being built;
    /// WaitForDiagnosticInfoAsync acquires and releases it to wait for that load to end. Count 1
    /// keeps a single holder.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

    private Lazy<Regex> _freeTextFieldRegex;
    private RelayCommand _showSystemDataCommand;
    private RelayCommand _messageCommand;
    private RelayCommand<Action> _sendFeedbackCommand;

    private string _typeSelected;
    private string _featureSelected;
    private string _descriptionText;
    private string _contactName;
    private string _contactEmailAddress;
    private string _contactNumber;

    private bool _includeSystemData = true;
    private bool _showShareContact;

    private bool _isContactDetailsLoaded;

    /// <summary>
    /// Initializes a new instance of the <see cref="FeedbackViewModel"/> class.
    /// </summary>
    public FeedbackViewModel(
      Lazy<IContactApi> contactApiService,
      Lazy<IExceptionLogger> exceptionLogger,
      Lazy<IDeviceService> deviceDetailsService,
      Lazy<IUserFeedbackService> snackBarService,
      Lazy<IMembershipSession> loginService,
      Lazy<INavigationService> navigation,
      Lazy<IConfigurationService> configurationService,
      Lazy<IAnalyticsService> analyticsService)
    {
      _contactApiService = contactApiService;
      _exceptionLogger = exceptionLogger;
      _deviceDetailsService = deviceDetailsService;
      _snackBarService = snackBarService;
      _loginService = loginService;
      _navigation = navigation;
      _configurationService = configurationService;
      _analyticsService = analyticsService;

      // Both loads start from the constructor without being awaited; their exceptions go to the
      // exception logger rather than surfacing to the caller.
      TaskExtensions.ObserveExceptions(LoadDiagnosticInfoAsync(), _exceptionLogger);
      TaskExtensions.ObserveExceptions(LoadContactDetailsAsync(), _exceptionLogger);
    }

    /// <summary>
    /// Raised when the feedback page should be closed.
    /// </summary>
    public event EventHandler Closed;

    /// <summary>
    /// Event trigger for success feedback message.
    /// </summary>
    public event EventHandler Submitted;

    /// <summary>
    /// Gets the ShowSystemData Relay Command. 
    /// </summary>
    public RelayCommand ShowSystemDataCommand =>
      _showSystemDataCommand ??= new RelayCommand(ShowSystemData);

    /// <summary>
    /// Gets the MessageCommand Relay Command. This command is called
    /// when the message hyperlink is being tapped.
    /// </summary>
    public RelayCommand MessageCommand =>
      _messageCommand ??= new RelayCommand(FeedbackMessageCommand);

    /// <summary>
    /// Gets the SendFeedback Relay Command. This command is called
    /// when the send button is being tapped.
    /// </summary>
    public RelayCommand<Action> SendFeedbackCommand =>
      _sendFeedbackCommand ??= new RelayCommand<Action>(SendFeedback);

    /// <summary>
    /// Gets the Title of the page
    /// </summary>
    /// <returns>The title.</returns>
    public string Title => AppResources.FeedbackTitle;

    /// <summary>
    /// Gets the Description message of the page 
    /// </summary>
    public string PageDescription => AppResources.FeedbackPageDescription;


    /// <summary>
    /// Gets the Description Label of the page 
    /// </summary>
    public string DescriptionLabel => AppResources.FeedbackDescriptionLabel;

    /// <summary>
    /// Gets the Description hint label of the page 
    /// </summary>
    public string DescriptionSubLabel => AppResources.FeedbackSubDescriptionLabel;

    /// <summary>
    /// Gets the SystemDataDescription of the page 
    /// </summary>
    public string SystemDataLabel => AppResources.FeedbackSystemDataLabel;

    /// <summary>
    /// Gets the SystemData Title description on popup 
    /// </summary>
    public string SystemDataTitle => AppResources.FeedbackSystemDataTitle;

    /// <summary>
    /// Gets the SystemData hint message on popup
    /// </summary>
    public string SystemDataSubtitle => AppResources.FeedbackSystemDataSubtitle;

    /// <summary>
    /// Gets the ViewLabel which is part of the message if user toggles the view button
    /// </summary>
    public string ViewLabel => AppResources.View;

    /// <summary>
    /// Gets the back button text.
    /// </summary>
    public string BackButtonText => AppResources.BackButton;

    /// <summary>
    /// Gets the Send Label.
    /// </summary>
    public string SendLabel => AppResources.SendButton;

    /// <summary>
    /// Gets the FeedbackType dropdown Label.
    /// </summary>
    public string FeedbackTypeLabel => AppResources.FeedbackTypeLabel;

    /// <summary>
    /// Gets the FeedbackFeature dropdown Label.
    /// </summary>
    public string FeedbackFeatureLabel => AppResources.FeedbackFeatureLabel;

    /// <summary>
    /// Gets the Selection Error Text.
    /// </summary>
    public string SelectionErrorText => AppResources.GenericRequiredFieldErrorText;

    /// <summary>
    /// Gets the ViewSystemDataAccessibilityText.
    /// </summary>
    public string ViewSystemDataAccessibilityText => AppResources.FeedbackViewSystemDataText;

    /// <summary>
    /// Gets the different key word types the can be shared as feedback in the FeedbackPopupPage.
    /// </summary>
    public List<KeyValuePair<Direction2, string>> FeedbackTypes =>
      new List<KeyValuePair<Direction2, string>>
      {
        new KeyValuePair<Direction2, string>(Direction2.First, AppResources.FeedbackTypeOptionReportBug),
        new KeyValuePair<Direction2, string>(Direction2.Second,
          AppResources.FeedbackTypeOptionProvideFeedback),
        new KeyValuePair<Direction2, string>(Direction2.Third,
          AppResources.FeedbackTypeOptionNewFeature)
      };

    /// <summary>
    /// Gets the different diagnostics info the can be shared as feedback in the FeedbackPopupPage.
    /// </summary>
    public List<KeyValuePair<AccidentKind, string>> FeedbackFeatures =>

      new List<KeyValuePair<AccidentKind, string>>
      {
        new KeyValuePair<AccidentKind, string>(AccidentKind.First,
          AppResources.FeedbackFeatureOptionDigitalCard),
        new KeyValuePair<AccidentKind, string>(AccidentKind.Second,
          AppResources.FeedbackFeatureOptionExtrasUsage),
        new KeyValuePair<AccidentKind, string>(AccidentKind.Third,
          AppResources.FeedbackFeatureOptionClaims),
        new KeyValuePair<AccidentKind, string>(AccidentKind.Fourth,
          AppResources.FeedbackFeatureOptionFindProvider),
        new KeyValuePair<AccidentKind, string>(AccidentKind.Fifth, AppResources.FeedbackFeatureOptionCover),
        new KeyValuePair<AccidentKind, string>(AccidentKind.Seventh,
          AppResources.FeedbackFeatureOptionPayments),
        new KeyValuePair<AccidentKind, string>(AccidentKind.Sixth,
          AppResources.FeedbackFeatureOptionOther)
      };

    /// <summary>
    /// Gets the  diagnostics information.
    /// </summary>
    /// <returns>The App and device diagnostic information.</returns>
    public DeviceDetails DiagnosticInfo { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether Contact details are loaded successfully or not.
    /// </summary>
    public bool IsContactDetailsLoaded
    {
      get => _isContactDetailsLoaded;
      set => _isContactDetailsLoaded = value;
    }

    /// <summary>
    /// Gets or sets the Description Text aka Feedback Message.
    /// </summary>
    public string DescriptionText
    {
      get => _descriptionText;
      set => SetProperty(ref _descriptionText, value);
    }

    /// <summary>
    /// Gets or sets the SelectedFeedbackType.
    /// </summary>
    public string TypeSelected
    {
      get => _typeSelected;
      set => SetProperty(ref _typeSelected, value);
    }

    /// <summary>
    /// Gets or sets the SelectedFeedbackFeatures.
    /// </summary>
    public string FeatureSelected
    {
      get => _featureSelected;
      set => SetProperty(ref _featureSelected, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether IncludeSystemData is checked or not.
    /// </summary>
    public bool IncludeSystemData
    {
      get => _includeSystemData;
      set => SetProperty(ref _includeSystemData, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether indicating whether it should show share contact details or not.
    /// </summary>
    public bool ShareContactDetails
    {
      get => _showShareContact;
      set => SetProperty(ref _showShareContact, value);
    }

    /// <summary>
    /// Gets or sets the contact member name.
    /// </summary>
    public string ContactName
    {
      get => _contactName;
      set => SetProperty(ref _contactName, value);
    }

    /// <summary>
    /// Gets or sets the contact phone number.
    /// </summary>
    public string ContactNumber
    {
      get => _contactNumber;
      set => SetProperty(ref _contactNumber, value);
    }

    /// <summary>
    /// Gets or sets the contact email address.
    /// </summary>
    public string ContactEmailAddress
    {
      get => _contactEmailAddress;
      set => SetProperty(ref _contactEmailAddress, value);
    }

    /// <summary>
    /// Shows the system data.
    /// </summary>
    public void NavigateToDiagnosticInfo()
    {
      _navigation.Value.NavigateTo(Pages.AutonomousModel,
        DiagnosticInfo);
    }

    /// <summary>
    /// Prefills the feedback input fields.
    /// </summary>
    /// <param name="prefilledInputData">The prefilled input data.</param>
    public void ApplyPrefilledInput(FeedbackArguments prefilledInputData)
    {
      if (prefilledInputData.FeedbackFeature != null)
      {
        FeatureSelected = prefilledInputData.FeedbackFeature;
      }
      if (prefilledInputData.FeedbackType != null)
      {
        TypeSelected = prefilledInputData.FeedbackType;
      }
      if (prefilledInputData.PrefilledInputText != null)
      {
        DescriptionText = prefilledInputData.PrefilledInputText;
      }
    }

    private async Task LoadDiagnosticInfoAsync()
    {
      // Taken before any await so that a send or close which starts right after construction
      // blocks until DiagnosticInfo is set.
      await _semaphore.WaitAsync();
      try
      {
        var deviceDetailsTask = _deviceDetailsService.Value.GetDeviceDetailsAsync();
        var isReadyTask = _loginService.Value.IsReadyAsync();
        // Device details and session readiness are fetched concurrently; the awaits after WhenAll
        // only unwrap results that are already complete.
        await Task.WhenAll(deviceDetailsTask, isReadyTask);

        var diagnosticInfo = await deviceDetailsTask;
        var isLoggedIn = await isReadyTask;

        // With no ready session, member number and cover name are sent as empty strings rather
        // than null.
        diagnosticInfo.MemberNumber = isLoggedIn ? _loginService.Value.Membership.MembershipId.ToString() : string.Empty;
        diagnosticInfo.CoverName = isLoggedIn ? _loginService.Value.Membership.Cover.PackageName : string.Empty;
        DiagnosticInfo = diagnosticInfo;
      }
      finally
      {
        // Released even when a fetch throws, otherwise every later WaitForDiagnosticInfoAsync
        // would hang. After a failure DiagnosticInfo stays null.
        _semaphore.Release();
      }
    }

    private async Task LoadContactDetailsAsync()
    {
      try
      {
        await _snackBarService.Value.ShowWaitAsync();

        if (await _loginService.Value.IsReadyAsync())
        {
          var fullName = PersonNameExtensions.GetFullName(_loginService.Value.Membership.LoggedInPerson);
          var emailAddress = _loginService.Value.PreferredEmailDetail;
          var phoneNumber = _loginService.Value.PreferredMobilePhoneDetail;

          // Prefill is skipped once IsContactDetailsLoaded is true, so values already marked as
          // loaded are not overwritten by the session's details.
          if (!IsContactDetailsLoaded)
          {
            ContactName = fullName;
            ContactEmailAddress = emailAddress;
            ContactNumber = phoneNumber;
          }
        }

        var freeTextFieldRegex = await _configurationService.Value
          .GetStringAsync(ConfigurationKeys.FreeTextValidationRegex);
        // The pattern comes from remote configuration. If the fetch or Regex construction throws,
        // this field stays null and the free-text rules that read it pass without a pattern check.
        _freeTextFieldRegex = new Lazy<Regex>(new Regex(freeTextFieldRegex));
      }
      finally
      {
        // Rules are registered in finally so validation exists even when loading the contact
        // details fails. Each call to this method adds the full set again.
        AddValidationRules();
        await _snackBarService.Value.DismissWaitAsync();
      }
    }

    private void AddValidationRules()
    {
      // Two rules per field: a presence rule with the required-field message, then a format rule
      // with the free-text message.
      AddRule(x => x.DescriptionText, x => !string.IsNullOrEmpty(x.DescriptionText),
        AppResources.GenericRequiredFieldErrorText);
      AddRule(x => x.DescriptionText, IsDescriptionValid, AppResources.GenericFreeTextFieldErrorText);
      // Selection rules carry an empty message; the page shows SelectionErrorText for these fields
      // instead.
      AddRule(x => x.TypeSelected, x => !string.IsNullOrEmpty(x.TypeSelected), string.Empty);
      AddRule(x => x.FeatureSelected, x => !string.IsNullOrEmpty(x.FeatureSelected), string.Empty);
      AddRule(x => x.ContactName, IsContactNameProvided, AppResources.GenericRequiredFieldErrorText);
      AddRule(x => x.ContactName, IsContactNameValid, AppResources.GenericFreeTextFieldErrorText);
      AddRule(x => x.ContactEmailAddress, IsContactEmailProvided, AppResources.GenericRequiredFieldErrorText);
      AddRule(x => x.ContactEmailAddress, IsContactEmailValid, AppResources.GenericFreeTextFieldErrorText);
      AddRule(x => x.ContactNumber, IsContactNumberProvided, AppResources.GenericRequiredFieldErrorText);
      AddRule(x => x.ContactNumber, IsContactNumberValid, AppResources.GenericFreeTextFieldErrorText);
    }

    private async Task SendFeedbackAsync(Action success)
    {
      // Validation failing with a non-null callback leads to the contact-data check, which may
      // show a dialog; in every case nothing is sent.
      if (!Validate(default))
      {
        if (null != success)
        {
          await ValidateContactDataAsync(success);
        }

        return;
      }

      using (await _asyncLock.LockAsync())
      {
        var isSent = false;
        // The report is built before the wait indicator but after waiting on the diagnostics
        // semaphore, so SystemData reads DiagnosticInfo once loading has ended; it is empty if
        // that load failed.
        await WaitForDiagnosticInfoAsync();
        var feedback = new FeedbackReport
        {
          FeedbackType = (int)FeedbackTypes.FirstOrDefault(x => x.Value == TypeSelected).Key,
          FeedbackFeature = (int)FeedbackFeatures.FirstOrDefault(x => x.Value == FeatureSelected).Key,
          Description = DescriptionText,
          SystemData = IncludeSystemData
            ? DiagnosticInfo?.ToDetailsDictionary() ?? new Dictionary<string, string>()
            : new Dictionary<string, string>(),
          ContactData = GetContactData()
        };

        try
        {
          // The inner catch logs any failure from showing the wait indicator or the API call,
          // leaving isSent false so the outer finally shows the error snack bar.
          try
          {
            await _snackBarService.Value.ShowWaitAsync();

            // A null result or one with IsSuccessful false both count as not sent.
            var result = await _contactApiService.Value.CreateFeedbackAsync(feedback, CancellationToken.None);
            isSent = result != null && result.IsSuccessful;
          }
          catch (Exception ex)
          {
            TaskExtensions.ObserveExceptions(_exceptionLogger.Value.LogHandledExceptionAsync(ex), _exceptionLogger);
          }
        }
        finally
        {
          await _snackBarService.Value.DismissWaitAsync();

          if (isSent)
          {
            // The success snack bar's callback raises Submitted, so listeners hear about success
            // only through that callback.
            _snackBarService.Value.ShowSnackBar(AppResources.FeedbackSubmittedSuccessMessage, SnackBarStyle.Success,
              ShowFeedBackSuccessMessage, null, null, false);
          }
          else
          {
            ShowGenericError();
          }

          // The analytics event is logged on every attempt that passed validation, sent or not.
          _analyticsService.Value.LogEvent(StringTable.Text258, null, false, false, null);
        }
      }
    }

    private async Task ValidateContactDataAsync(Action callback)
    {
      //Check whether Feedback Description and Feedback Type Selected is provided or not
      var isFeedbackValid = ValidateFieldName(nameof(DescriptionText)) & ValidateFieldName(nameof(TypeSelected)) &
                            ValidateFieldName(nameof(FeatureSelected));

      //Check whether contact share name and phone number/email address is provided or not
      var isContactValid = true;
      isContactValid &= ValidateFieldName(nameof(ContactName));
      isContactValid &= ValidateFieldName(nameof(ContactNumber));
      isContactValid &= ValidateFieldName(nameof(ContactEmailAddress));

      // The dialog shows only when the feedback fields fail while all contact fields pass; with
      // contact errors the inline messages are left to explain the problem.
      if (!isFeedbackValid & isContactValid)
      {
        await _snackBarService.Value.ShowError(AppResources.FeedbackContactDataError,
          AppResources.ErrorDialogTitle, AppResources.OkButton, null);
        callback?.Invoke();
      }
    }

    private Dictionary<string, string> GetContactData()
    {
      var contactData = new Dictionary<string, string>();
      // Contact fields are sent only when the user opted to share them; otherwise an empty
      // dictionary is sent.
      if (!ShareContactDetails)
      {
        return contactData;
      }

      // Keys are localised labels, so the keys sent follow the app's current language.
      contactData.Add(AppResources.FeedbackRequestCallbackName, ContactName);
      contactData.Add(AppResources.FeedbackRequestCallbackEmail, ContactEmailAddress);
      contactData.Add(AppResources.FeedbackRequestCallbackContactNumber, ContactNumber);
      return contactData;
    }

    private void ShowGenericError()
    {
      // Uses the success style together with the generic error text.
      _snackBarService.Value.ShowSnackBar(AppResources.GenericError, SnackBarStyle.Success, null, null, false);
    }

    private void ShowFeedBackSuccessMessage()
    {
      Submitted?.Invoke(this, EventArgs.Empty);
    }

    private async Task CloseAsync()
    {
      try
      {
        await _snackBarService.Value.ShowWaitAsync();
        // Closing waits for the diagnostics load to end before Closed is raised.
        await WaitForDiagnosticInfoAsync();
      }
      finally
      {
        await _snackBarService.Value.DismissWaitAsync();
        // Raised in finally so the page closes even if showing or dismissing the wait indicator
        // throws.
        Closed?.Invoke(this, EventArgs.Empty);
      }
    }

    private void FeedbackMessageCommand()
    {
      _navigation.Value.NavigateTo(Pages.Contact);
    }

    private async Task WaitForDiagnosticInfoAsync()
    {
      // Acquire then release straight away: this only waits for any current holder, mainly the
      // diagnostics load, and keeps nothing locked.
      await _semaphore.WaitAsync();
      _semaphore.Release();
    }

    private static readonly Lazy<Regex> _emailValidationRegex = new Lazy<Regex>(
      () => new Regex(RegexPatterns.ValidationStringRegex, RegexOptions.IgnoreCase));

    /// <summary>
    /// async void because RelayCommand takes a synchronous delegate; exceptions thrown after the
    /// first await are not returned to the command.
    /// </summary>
    private async void ShowSystemData()
    {
      await CloseAsync();
    }

    private async void SendFeedback(Action successCallback)
    {
      await SendFeedbackAsync(successCallback);
    }

    private bool IsDescriptionValid(FeedbackViewModel model)
    {
      // A null description is matched as the empty string, so this rule alone does not fail on
      // null; the presence rule covers that.
      return _freeTextFieldRegex == null || _freeTextFieldRegex.Value.IsMatch(model.DescriptionText ?? string.Empty);
    }

    private bool IsContactNameProvided(FeedbackViewModel model)
    {
      // Every contact rule passes when ShareContactDetails is off, so hidden contact fields never
      // block sending.
      return !ShareContactDetails || !string.IsNullOrEmpty(model.ContactName);
    }

    private bool IsContactNameValid(FeedbackViewModel model)
    {
      return !ShareContactDetails || _freeTextFieldRegex == null ||
             _freeTextFieldRegex.Value.IsMatch(model.ContactName ?? string.Empty);
    }

    private bool IsContactEmailProvided(FeedbackViewModel model)
    {
      return !ShareContactDetails || !string.IsNullOrEmpty(model.ContactEmailAddress);
    }

    private bool IsContactEmailValid(FeedbackViewModel model)
    {
      return !ShareContactDetails || _emailValidationRegex.Value.IsMatch(model.ContactEmailAddress ?? string.Empty);
    }

    private bool IsContactNumberProvided(FeedbackViewModel model)
    {
      return !ShareContactDetails || !string.IsNullOrEmpty(model.ContactNumber);
    }

    private bool IsContactNumberValid(FeedbackViewModel model)
    {
      // Validity is decided by IsPhoneNumberMatch with PhoneNumber.Any; an empty number is already
      // reported by the presence rule.
      return !ShareContactDetails || StringExtensions.IsPhoneNumberMatch(model.ContactNumber, PhoneNumber.Any);
    }
  }
}
