/*
 * Holds the editable parts of a contact's address, validates them, and tells whether they differ
 * from the loaded contact. InitData copies an Address3 from a ContactSelection into the
 * properties. It then picks the page title, button text and alert from the contact position and
 * verification state, and hands over to the base. Validation rules are registered once in the
 * constructor. Each rule targets a property through an expression tree built from its getter, and
 * several share one length-limited character regex. Setters raise change notices for the derived
 * address names, and State also revalidates PostCode because the post code rule reads the state.
 */
namespace App.Claims
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Linq.Expressions;
  using System.Text.RegularExpressions;
  using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
  using Bravavel.Mobile.MyBravavel.Core.Resources;

  /// <summary>
  /// Address View Model.
  /// </summary>
  public abstract class AddressEditViewModel : ContactEditorBase<AddressEditViewModel, Address3>
  {
    /// <summary>
    /// Built lazily, so the pattern is only constructed on first validation; it allows 0 to 38
    /// characters from the listed set, so an empty string matches.
    /// </summary>
    private readonly Lazy<Regex> addressLineRegex;

    /// <summary>
    /// Resolved only when an analytics event is logged.
    /// </summary>
    private readonly Lazy<IAnalyticsService> analyticsService;

    /// <summary>
    /// One entry per line of the resource text, trimmed.
    /// </summary>
    private readonly IList<string> states;

    private readonly IList<string> accessibleStates;

    private bool isUnknownAlert;

    private string addressLine1;

    private string addressLine2;

    private string addressLine3;

    private string suburb;

    private string state;

    private string postCode;

    private string countryCode;

    private string pageTitle;

    private string rightButtonText;

    private string pageAlertText;

    /// <summary>
    /// Initializes a new instance of the <see cref="AddressEditViewModel"/> class.
    /// </summary>
    /// <param name="contactApi">The api to use when retrieving or updating contacts.</param>
    /// <param name="userFeedbackService">A factory to provide instances of <see cref="IUserFeedbackService"/>.</param>
    /// <param name="exceptionLogger">A factory to provide instances of <see cref="IExceptionLogger"/>.</param>
    /// <param name="membershipSession">A factory to provide instances of <see cref="IMembershipSession"/>.</param>
    /// <param name="analyticsService">A factory to provide instances of <see cref="IAnalyticsService"/>.</param>
    /// <param name="mainThreadDispatcher">A factory to provide instances of <see cref="IMainThreadDispatcher"/>.</param>
    protected AddressEditViewModel(Lazy<IContactApi> contactApi, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IExceptionLogger> exceptionLogger, Lazy<IMembershipSession> membershipSession, Lazy<IAnalyticsService> analyticsService, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
      : base(contactApi, userFeedbackService, exceptionLogger, membershipSession, mainThreadDispatcher)
    {
      // The A-z range also spans the few ASCII symbols that sit between Z and a, not only letters.
      this.addressLineRegex = new Lazy<Regex>(() => new Regex("^[A-z0-9&'\\-/(), ]{0,38}$"));
      string[] states = AppResources.SettingsAddressStates.Split('\n');
      string[] accessibleStates = AppResources.SettingsAddressAccessibleStates.Split('\n');
      // Trim strips surrounding whitespace, including any carriage return left on each entry by
      // the split on '\n'.
      this.states = states.Select(state => state.Replace("\n", string.Empty).Trim()).ToList();
      this.accessibleStates = accessibleStates.Select(state => state.Replace("\n", string.Empty).Trim()).ToList();
      this.analyticsService = analyticsService;
      // Runs from the constructor, so overrides of the line rule methods execute before a
      // subclass's own constructor body has run.
      this.AddValidationRules();
    }

    /// <summary>
    /// Gets States.
    /// </summary>
    public IList<string> States
    {
      get
      {
        return this.states;
      }
    }

    /// <summary>
    /// Gets AccessibleStates.
    /// </summary>
    public IList<string> AccessibleStates
    {
      get
      {
        return this.accessibleStates;
      }
    }

    /// <summary>
    /// Gets or sets Address Line 1.
    /// </summary>
    public string AddressLine1
    {
      get
      {
        return this.addressLine1;
      }

      set
      {
        // The derived address notice is raised only when SetProperty reports an actual change.
        if (this.SetProperty(ref this.addressLine1, value))
        {
          this.OnPropertyChanged("FormattedAddress");
        }
      }
    }

    /// <summary>
    /// Gets or sets Address Line 2.
    /// </summary>
    public string AddressLine2
    {
      get
      {
        return this.addressLine2;
      }

      set
      {
        if (this.SetProperty(ref this.addressLine2, value))
        {
          this.OnPropertyChanged("FormattedAddress");
        }
      }
    }

    /// <summary>
    /// Gets or sets Address Line 3.
    /// </summary>
    public string AddressLine3
    {
      get
      {
        return this.addressLine3;
      }

      set
      {
        if (this.SetProperty(ref this.addressLine3, value))
        {
          this.OnPropertyChanged("FormattedAddress");
        }
      }
    }

    /// <summary>
    /// Gets or sets Suburb.
    /// </summary>
    public string Suburb
    {
      get
      {
        return this.suburb;
      }

      set
      {
        if (this.SetProperty(ref this.suburb, value))
        {
          // Suburb and PostCode raise a different derived name than the address lines do.
          this.OnPropertyChanged("FormattedAddressWithoutAddress1");
        }
      }
    }

    /// <summary>
    /// Gets or sets State.
    /// </summary>
    public string State
    {
      get
      {
        return this.state;
      }

      set
      {
        // An unchanged value returns early, so no notice or revalidation happens.
        if (!this.SetProperty(ref this.state, value))
        {
          return;
        }

        this.OnPropertyChanged("FormattedAddress");
        // The post code rule compares against State, so a new state can make an existing post code
        // valid or invalid.
        this.ValidateFieldName(nameof(this.PostCode));
      }
    }

    /// <summary>
    /// Gets or sets Post Code.
    /// </summary>
    public string PostCode
    {
      get
      {
        return this.postCode;
      }

      set
      {
        if (this.SetProperty(ref this.postCode, value))
        {
          this.OnPropertyChanged("FormattedAddressWithoutAddress1");
        }
      }
    }

    /// <summary>
    /// Gets the text to display on the right hand button.
    /// </summary>
    public string RightButtonText
    {
      get
      {
        return this.rightButtonText;
      }

      private set
      {
        this.SetProperty(ref this.rightButtonText, value);
      }
    }

    /// <summary>
    /// Gets or sets PageTitle.
    /// </summary>
    public string PageTitle
    {
      get
      {
        return this.pageTitle;
      }

      set
      {
        this.SetProperty(ref this.pageTitle, value);
      }
    }

    /// <summary>
    /// Gets the text to display on an alert above an address
    /// eg we may not have been able to verify the specified address.
    /// </summary>
    public string PageAlertText
    {
      get
      {
        return this.pageAlertText;
      }

      private set
      {
        this.SetProperty(ref this.pageAlertText, value);
      }
    }

    /// <summary>
    /// Gets a value indicating whether the alert is unknown.
    /// </summary>
    public bool IsUnknownAlert
    {
      get
      {
        return this.isUnknownAlert;
      }

      private set
      {
        // Stores the value without raising a change notice.
        this.isUnknownAlert = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the current address is dirty and will need an update.
    /// </summary>
    public override bool IsDirty
    {
      get
      {
        // A missing contact compares as an empty string, so any non-empty field makes the model
        // dirty.
        string currentFormattedAddress = this.Contact?.FormattedAddress ?? string.Empty;
        // Case is ignored, so retyping "Main St" as "MAIN ST" does not count as a change.
        return !string.Equals(currentFormattedAddress, this.UnformattedAddress, StringComparison.InvariantCultureIgnoreCase);
      }
    }

    /// <summary>
    /// Gets or sets the country code.
    /// </summary>
    protected string CountryCode
    {
      get
      {
        return this.countryCode;
      }

      set
      {
        if (this.SetProperty(ref this.countryCode, value))
        {
          // Raised because the validity of the address is reported under that name when the
          // country changes.
          this.OnPropertyChanged("IsValidAddress");
        }
      }
    }

    /// <summary>
    /// Gets the formatted address for Person that is not filtered/removed of formatting.
    /// </summary>
    private string UnformattedAddress
    {
      get
      {
        // Empty parts are dropped before joining, e.g. Suburb "Town", State null, PostCode "1234"
        // gives "Town, 1234".
        string locality = string.Join(", ", new List<string> { this.Suburb, this.State, this.PostCode }.Where(part => !string.IsNullOrEmpty(part)));
        // Empty lines are dropped too, e.g. AddressLine1 "1 Main St" with the locality above gives
        // "1 Main St", a newline, then "Town, 1234".
        return string.Join(Environment.NewLine, new List<string> { this.AddressLine1, this.AddressLine2, this.AddressLine3, locality }.Where(line => !string.IsNullOrEmpty(line)));
      }
    }

    /// <summary>
    /// Initialise the view model with given address.
    /// </summary>
    /// <param name="selection">The DTO containing the Address to initialise the ViewModel with.</param>
    public override void InitData(ContactSelection<Address3> selection)
    {
      // A null contact is allowed; every field then becomes null.
      Address3 address = selection.Contact;
      this.AddressLine1 = address?.AddressLine1;
      this.AddressLine2 = address?.AddressLine2;
      this.AddressLine3 = address?.AddressLine3;
      this.Suburb = address?.Suburb;
      this.State = address?.State;
      this.PostCode = address?.PostCode;
      this.CountryCode = address?.CountryCode;
      this.PersonId = selection.PersonId;
      // The confirm text appears only for an existing address that is not verified; a null address
      // gets the save text.
      this.RightButtonText = address != null && !address.IsVerified ? AppResources.ResidentialAddressConfirmButton : AppResources.SaveText;

      // A position outside these three cases leaves PageTitle as it was.
      switch (selection.ContactPosition)
      {
        case Availability2.Available:
          this.PageTitle = AppResources.PostalAddressTitle;
          break;

        case Availability2.Limited:
          this.PageTitle = AppResources.ResidentialAddressTitle;
          break;

        case Availability2.Unavailable:
          this.PageTitle = AppResources.AlternateAddressTitle;
          break;
      }

      // Null when there is no address.
      this.PageAlertText = address?.GetActionLabel(selection.ContactPosition);
      this.IsUnknownAlert = address?.IsUnknown == true;

      // Called only after the fields, title and alert are set from the selection.
      base.InitData(selection);
    }

    /// <summary>
    /// Log analytic events.
    /// </summary>
    protected void LogPositionEvent()
    {
      // The Available position logs one event and every other position logs the second.
      this.analyticsService.Value.LogEvent(this.ContactPosition == Availability2.Available ? StringTable.Text238 : StringTable.Text239);
    }

    /// <summary>
    /// LogSave.
    /// </summary>
    protected void LogSaveEvent()
    {
      this.analyticsService.Value.LogEvent(StringTable.Text241);
    }

    /// <summary>
    /// Adds AddressLine1ValidationRules.
    /// </summary>
    protected virtual void AddAddressLine1ValidationRules()
    {
      var parameter = Expression.Parameter(typeof(AddressEditViewModel), "model");
      // Builds the lambda model => model.AddressLine1 from the getter, so the rule is keyed to
      // that property.
      var filter = Expression.Lambda<Func<AddressEditViewModel, object>>(
        Expression.Property(parameter, typeof(AddressEditViewModel).GetMethod("get_AddressLine1")),
        parameter);

      // Fails on null, empty or whitespace-only input, which the regex rule alone would accept.
      this.AddRule(filter, (model) => !string.IsNullOrEmpty(model.AddressLine1) && !string.IsNullOrEmpty(model.AddressLine1.Trim()), AppResources.SettingsAddressUpdateAddress1EmptyErrorText);

      parameter = Expression.Parameter(typeof(AddressEditViewModel), "model");
      // Second rule on the same property with the same message; it checks allowed characters and
      // the 38 character limit, treating null as empty.
      this.AddRule(
        Expression.Lambda<Func<AddressEditViewModel, object>>(
          Expression.Property(parameter, typeof(AddressEditViewModel).GetMethod("get_AddressLine1")),
          parameter),
        this.IsValidAddressLine1,
        AppResources.SettingsAddressUpdateAddress1EmptyErrorText);
    }

    /// <summary>
    /// Adds AddressLine2ValidationRules.
    /// </summary>
    protected virtual void AddAddressLine2ValidationRules()
    {
      var parameter = Expression.Parameter(typeof(AddressEditViewModel), "model");
      this.AddRule(
        Expression.Lambda<Func<AddressEditViewModel, object>>(
          Expression.Property(parameter, typeof(AddressEditViewModel).GetMethod("get_AddressLine2")),
          parameter),
        this.IsValidAddressLine2,
        AppResources.SettingsAddressUpdateAddress1EmptyErrorText);
    }

    /// <summary>
    /// Adds AddressLine3ValidationRules.
    /// </summary>
    protected virtual void AddAddressLine3ValidationRules()
    {
      var parameter = Expression.Parameter(typeof(AddressEditViewModel), "model");
      this.AddRule(
        Expression.Lambda<Func<AddressEditViewModel, object>>(
          Expression.Property(parameter, typeof(AddressEditViewModel).GetMethod("get_AddressLine3")),
          parameter),
        this.IsValidAddressLine3,
        AppResources.SettingsAddressUpdateAddress1EmptyErrorText);
    }

    /// <summary>
    /// Registers every rule in order: the three address line groups, then suburb, state and two
    /// post code rules.
    /// </summary>
    private void AddValidationRules()
    {
      this.AddAddressLine1ValidationRules();
      this.AddAddressLine2ValidationRules();
      this.AddAddressLine3ValidationRules();
      // One parameter expression is shared by the following lambdas, each of which reads a
      // different getter.
      var parameter = Expression.Parameter(typeof(AddressEditViewModel), "model");
      // A null or empty suburb passes this rule because it is checked as an empty string against
      // the regex.
      this.AddRule(
        Expression.Lambda<Func<AddressEditViewModel, object>>(
          Expression.Property(parameter, typeof(AddressEditViewModel).GetMethod("get_Suburb")),
          parameter),
        this.IsValidSuburb,
        AppResources.SettingsAddressUpdateSuburbEmptyErrorText);
      // State only has to be non-empty here; its match with the post code is checked by the last
      // rule.
      this.AddRule(
        Expression.Lambda<Func<AddressEditViewModel, object>>(
          Expression.Property(parameter, typeof(AddressEditViewModel).GetMethod("get_State")),
          parameter),
        (model) => !string.IsNullOrEmpty(model.State),
        AppResources.SettingsAddressUpdateStateEmptyErrorText);
      this.AddRule(
        Expression.Lambda<Func<AddressEditViewModel, object>>(
          Expression.Property(parameter, typeof(AddressEditViewModel).GetMethod("get_PostCode")),
          parameter),
        (model) =>
        {
          // Whitespace-only input fails as well as null or empty.
          if (!string.IsNullOrEmpty(model.PostCode) && !string.IsNullOrEmpty(model.PostCode.Trim()))
          {
            // Only length and the all-zero value are checked here, e.g. "1234" passes while "123"
            // and "0000" fail.
            if (model.PostCode.Length == 4)
            {
              return model.PostCode != "0000";
            }
          }

          return false;
        },
        AppResources.SettingsAddressUpdatePostCodeEmptyErrorText);

      // Separate rule and message for a post code that is well formed but outside the range for
      // the chosen state.
      this.AddRule(
        Expression.Lambda<Func<AddressEditViewModel, object>>(Expression.Property(parameter, typeof(AddressEditViewModel).GetMethod("get_PostCode")), parameter),
        this.HasPostCodeMatchingState,
        AppResources.SettingsAddressPostcodeNotMatchingToState);
    }

    private bool IsPostCodeMatchingState(string state, string postCode)
    {
      // An empty state passes, so a missing state is reported only by the state rule and not also
      // as a mismatch.
      if (string.IsNullOrEmpty(state))
      {
        return true;
      }

      // Upper-cased so the range lookup does not depend on the case of the selected state.
      state = state?.ToUpperInvariant();

      // A missing post code fails the match.
      if (string.IsNullOrEmpty(state) || string.IsNullOrEmpty(postCode))
      {
        return false;
      }

      // The last argument is true only for the Limited position, so that position can use
      // different ranges.
      return CodeRangeChecker.MatchesCodeRange(postCode, state, this.ContactPosition == Availability2.Limited);
    }

    private bool IsValidAddressLine1(AddressEditViewModel model)
    {
      // Null is checked as an empty string, which the regex accepts; emptiness is caught by the
      // separate non-empty rule.
      return this.addressLineRegex.Value.IsMatch(string.IsNullOrEmpty(model.AddressLine1) ? string.Empty : model.AddressLine1);
    }

    private bool IsValidAddressLine2(AddressEditViewModel model)
    {
      // Empty or null short-circuits to valid before the regex runs.
      return string.IsNullOrEmpty(model.AddressLine2) || this.addressLineRegex.Value.IsMatch(model.AddressLine2);
    }

    private bool IsValidAddressLine3(AddressEditViewModel model)
    {
      return string.IsNullOrEmpty(model.AddressLine3) || this.addressLineRegex.Value.IsMatch(model.AddressLine3);
    }

    private bool IsValidSuburb(AddressEditViewModel model)
    {
      // Null is treated as empty, so an empty suburb is valid for this rule.
      return this.addressLineRegex.Value.IsMatch(model.Suburb ?? string.Empty);
    }

    private bool HasPostCodeMatchingState(AddressEditViewModel model)
    {
      // Adapts the two-argument check to the model-based signature that AddRule takes.
      return this.IsPostCodeMatchingState(model.State, model.PostCode);
    }
  }
}
