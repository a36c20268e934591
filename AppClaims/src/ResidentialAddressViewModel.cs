/*
 * Edits one address, postal or residential, inside a person's stored address pair, and adds an
 * option to copy the postal address into the residential fields. Initialize loads the pair, picks
 * which address to edit from ContactPosition and passes it to the base editor through InitData. On
 * save or delete, the edited address goes back into the pair, which ChangeAddresses sends to the
 * contact API as a whole. After a successful call, the returned contact ids are copied in, the
 * cached pair is replaced and the shared person contact info is updated.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims;

/// <summary>
/// The ResidentialAddressViewModel Class.
/// </summary>
public sealed class ResidentialAddressViewModel : AddressEditViewModel
{
    public const string ResidentialSettingKey = "settings.address.residential";

    public const string ResidentialClaimSettingKey = "settings.address.residential.claim";

    /// <summary>
    /// Shared holder of the person's addresses; OnAfterSaveAsync writes the saved pair into it.
    /// </summary>
    private readonly Lazy<IPersonContactInfo> personContactInfo;

    private readonly Lazy<IAnalyticsService> analyticsService;

    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

    /// <summary>
    /// Backing field for IsResidentialSameAsPostal; Initialize seeds it from the loaded pair.
    /// </summary>
    private bool isResidentialSameAsPostal;

    /// <summary>
    /// Starts true; Initialize clears it for position 0 and SetPostalAddress recomputes it.
    /// </summary>
    private bool canCopyFromPostal = true;

    /// <summary>
    /// The full postal/residential pair being edited; ChangeAddresses replaces it only after the
    /// API response is applied successfully.
    /// </summary>
    private AddressDetails standardAddressContact;

    /// <summary>
    /// Postal address kept by SetPostalAddress as the source for PopulateAddressField; it stays
    /// null unless SetPostalAddress ran.
    /// </summary>
    private Address3 postalContact;

    /// <summary>
    /// Initializes a new instance of the <see cref="ResidentialAddressViewModel"/> class.
    /// </summary>
    /// <param name="contactApi">Contact API Interface.</param>
    /// <param name="personContactInfo">Person contact info.</param>
    /// <param name="userFeedbackService">User feedback service.</param>
    /// <param name="exceptionLogger">Exception logger.</param>
    /// <param name="membershipSession">Membership session.</param>
    /// <param name="analyticsService">Analytics service.</param>
    /// <param name="mainThreadDispatcher">Main thread dispatcher.</param>
    public ResidentialAddressViewModel(
        Lazy<IContactApi> contactApi,
        Lazy<IPersonContactInfo> personContactInfo,
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IExceptionLogger> exceptionLogger,
        Lazy<IMembershipSession> membershipSession,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        : base(contactApi, userFeedbackService, exceptionLogger, membershipSession, analyticsService, mainThreadDispatcher)
        {
            this.personContactInfo = personContactInfo;
            this.analyticsService = analyticsService;
            this.mainThreadDispatcher = mainThreadDispatcher;
        }

    /// <summary>
    /// Gets or sets a value indicating whether [residential main address].
    /// </summary>
    /// <value><c>true</c> if [residential main address]; otherwise, <c>false</c>.</value>
    public bool IsResidentialSameAsPostal
    {
        get => this.isResidentialSameAsPostal;
        set
        {
            // SetProperty returns false when the value is unchanged, so nothing further happens
            // and the fields are not overwritten again.
            if (!SetProperty(ref this.isResidentialSameAsPostal, value, nameof(this.IsResidentialSameAsPostal)))
            {
                return;
            }

            OnPropertyChanged(nameof(this.IsResidentialSameAsPostal));
            // Turning the flag off leaves the copied fields as they are; only turning it on copies
            // the postal address.
            if (!value)
            {
                return;
            }

            this.PopulateAddressField();
        }
    }

    /// <summary>
    /// Can Copy From Postal.
    /// </summary>
    /// <value>Postal and Residental address are not same.</value>
    public bool CanCopyFromPostal
    {
        get => this.canCopyFromPostal;
        private set => SetProperty(ref this.canCopyFromPostal, value, nameof(this.CanCopyFromPostal));
    }

    /// <summary>
    /// Gets a value indicating whether [is dirty].
    /// </summary>
    /// <value><c>true</c> if [is dirty]; otherwise, <c>false</c>.</value>
    public override bool IsDirty =>
        this.standardAddressContact?.IsResidentialSameAsPostal != this.IsResidentialSameAsPostal || base.IsDirty;

    /// <summary>
    /// Determines whether this instance can delete.
    /// </summary>
    /// <returns>True if <seealso cref="ResidentialAddressViewModel"/> can be deleted, false otherwise.</returns>
    public override bool CanDelete => false;

    /// <summary>
    /// Inits the data.
    /// </summary>
    /// <param name="param">Contact selection.</param>
    public void Initialize(ContactSelection<AddressDetails> param)
    {
        // The flag is set here before postalContact exists, so on first load its setter's copy
        // returns early; the explicit PopulateAddressField call below fills the fields.
        this.standardAddressContact = param.Contact;
        this.IsResidentialSameAsPostal = (this.standardAddressContact?.IsResidentialSameAsPostal).GetValueOrDefault(false);

        // Position 0 edits the postal address, so there is nothing to copy from.
        if (param.ContactPosition == 0)
        {
            this.CanCopyFromPostal = false;
        }

        // Position 0 loads the postal address into the editor and any other position loads the
        // residential one.
        this.InitData(new ContactSelection<Address3>
        {
            ContactPosition = param.ContactPosition,
            PersonId = param.PersonId,
            Contact = param.ContactPosition == 0 ? this.standardAddressContact?.Postal : this.standardAddressContact?.Residential,
        });

        // Only for Availability2.Limited is the postal address captured and the copy applied;
        // other positions stop here.
        if (param.ContactPosition != Availability2.Limited)
        {
            return;
        }

        this.SetPostalAddress();

        // Runs after InitData so the copied postal values replace the residential values that
        // InitData loaded.
        if (param.Contact?.IsResidentialSameAsPostal == true)
        {
            this.PopulateAddressField();
        }
    }

    /// <summary>
    /// Sets the validation attribues.
    /// </summary>
    public void RegisterStateAndPostCodeRules()
    {
        // Validates State, then PostCode, in that order.
        this.ValidateProperty(x => x.State);

        this.ValidateProperty(x => x.PostCode);
    }

    /// <summary>
    /// Validates the address when it can be copied from an unverified residential address.
    /// </summary>
    public void ValidateCopyFromPostal()
    {
        // All three must hold: copying allowed, a residential address present, and that address
        // not verified; then Validate(0) runs.
        if (this.CanCopyFromPostal &&
            this.standardAddressContact.Residential != null &&
            !this.standardAddressContact.Residential.IsVerified)
        {
            this.Validate(0);
        }
    }

    /// <summary>
    /// Logs the address event.
    /// </summary>
    public void LogAddressEvent()
    {
        this.analyticsService.Value.LogEvent(StringTable.Text240, null, false, false, null);
    }

    /// <summary>
    /// Checks for a duplicate address.
    /// </summary>
    /// <returns>Always false.</returns>
    protected override async Task<bool> CheckDuplicateAsync()
    {
        return await Task.FromResult(false);
    }

    /// <summary>
    /// Pre save check.
    /// </summary>
    /// <returns>True if saving may go on.</returns>
    protected override async Task<bool> DoPreSaveCheckAsync()
    {
        // Without membership data there is no one to warn, so saving goes ahead.
        if (this.ContactSettings.Value.Membership == null)
        {
            return true;
        }

        // The warning is shown only when more than one person is covered and the user is a
        // contributor or partner with online authority.
        if (this.ContactSettings.Value.Membership.PersonsCovered == null ||
            this.ContactSettings.Value.Membership.PersonsCovered.Length <= 1 ||
            !this.ContactSettings.Value.IsContributorOrPartnerWithOnlineAuthority)
        {
            return true;
        }

        // The dialog result decides whether saving continues, presumably true for Continue.
        return await this.Dialogs.Value.ShowMessage(
            AppResources.InferredAddressWarningMessage,
            AppResources.InferredAddressWarningTitle,
            AppResources.ContinueButton,
            AppResources.CancelButton,
            null);
    }

    /// <summary>
    /// Save MemberContact.
    /// </summary>
    /// <returns>async Task.</returns>
    /// <param name="showErrors">param for show error messages.</param>
    protected override async Task OnSaveAsync(Action showErrors)
    {
        // A missing pair is replaced by an empty one so the edited address still has somewhere to
        // go.
        var standardAddresses = this.standardAddressContact ?? new AddressDetails();
        // The same flag wins over position; otherwise position 0 gives PostalAddress and any other
        // position gives ResidentialAddress.
        var locatorType = this.IsResidentialSameAsPostal
            ? LocatorType.ResidentialPostalAddressSame
            : this.ContactPosition == 0 ? LocatorType.PostalAddress : LocatorType.ResidentialAddress;
        this.CountryCode = "AU";
        // Copies the current contact when there is one, so fields not set below keep their values.
        var address = this.Contact == null ? new Address3() : new Address3(this.Contact);

        address.IsCleared = false;
        address.ContactType = PersonContactType.Post;
        address.IsInferred = false;
        address.IsUnknown = false;
        address.IsValid = true;
        address.IsOverseasAddress = false;

        // The edited address goes into the slot that matches the position it was loaded from in
        // Initialize.
        if (this.ContactPosition != 0)
        {
            standardAddresses.Residential = address;
        }
        else
        {
            standardAddresses.Postal = address;
        }

        // Address lines and suburb are converted to Pascal case; postcode and state are stored as
        // entered.
        address.AddressLine1 = StringExtensions.ToPascalCase(this.AddressLine1, false);
        address.AddressLine2 = StringExtensions.ToPascalCase(this.AddressLine2, false);
        address.AddressLine3 = StringExtensions.ToPascalCase(this.AddressLine3, false);
        address.CountryCode = this.CountryCode;
        address.PostCode = this.PostCode;
        address.Suburb = StringExtensions.ToPascalCase(this.Suburb, false);
        address.State = this.State;
        address.IsVerified = true;
        address.LocatorType = locatorType;

        this.LogPositionEvent();

        standardAddresses.IsResidentialSameAsPostal = this.IsResidentialSameAsPostal;

        // When both addresses are the same, the residential slot is dropped and the postal entry
        // is marked with the shared locator type, so only the postal address represents both.
        if (this.IsResidentialSameAsPostal == true)
        {
            standardAddresses.Residential = null;
            standardAddresses.Postal.LocatorType = LocatorType.ResidentialPostalAddressSame;
        }

        await this.ChangeAddresses(standardAddresses, showErrors);
    }

    /// <summary>
    /// Stores the saved addresses.
    /// </summary>
    /// <returns>Completed task.</returns>
    protected override Task OnAfterSaveAsync()
    {
        // Reads the cached pair that ChangeAddresses replaced, so the shared info gets the pair
        // with its new contact ids.
        this.personContactInfo.Value.StandardAddresses = this.standardAddressContact;
        this.personContactInfo.Value.PostalAddress = this.standardAddressContact.Postal;
        this.personContactInfo.Value.ResidentialAddress = this.standardAddressContact.Residential;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Deleting updates the shared info the same way saving does.
    /// </summary>
    protected override Task OnAfterDeleteAsync() => this.OnAfterSaveAsync();

    /// <summary>
    /// Clears the address.
    /// </summary>
    /// <param name="showErrors">Param for show error messages.</param>
    /// <returns>async Task.</returns>
    protected override async Task OnDeleteAsync(Action showErrors)
    {
        // The cleared flag is what makes ChangeAddresses run the delete follow-up rather than the
        // save follow-up.
        this.Contact.IsCleared = true;
        this.LogSaveEvent();
        // The whole cached pair is sent, not only the cleared address.
        await this.ChangeAddresses(this.standardAddressContact, showErrors);
    }

    /// <summary>
    /// Adds the address line 1 validation rules.
    /// </summary>
    protected override void AddAddressLine1ValidationRules()
    {
        base.AddAddressLine1ValidationRules();
        // Adds the blocked-term rule on top of the base rules; IsAddressLine1Valid decides which
        // positions it applies to.
        this.AddRule(x => x.AddressLine1, this.IsAddressLine1Valid, AppResources.POBoxErrorMessage);
    }

    /// <summary>
    /// Adds the address line 2 validation rules.
    /// </summary>
    protected override void AddAddressLine2ValidationRules()
    {
        base.AddAddressLine2ValidationRules();
        this.AddRule(x => x.AddressLine2, this.IsAddressLine2Valid, AppResources.POBoxErrorMessage);
    }

    /// <summary>
    /// Adds the address line 3 validation rules.
    /// </summary>
    protected override void AddAddressLine3ValidationRules()
    {
        base.AddAddressLine3ValidationRules();
        this.AddRule(x => x.AddressLine3, this.IsAddressLine3Valid, AppResources.POBoxErrorMessage);
    }

    /// <summary>
    /// Change Addresses.
    /// </summary>
    /// <param name="addresses">standardAddressContact.</param>
    /// <param name="showErrors">Param for show error messages.</param>
    /// <returns>async Task.</returns>
    private async Task ChangeAddresses(AddressDetails addresses, Action showErrors)
    {
        ContactConfirmations responseAddresses = null;
        ContactConfirmation responseAddress = null;

        // The API takes and returns both addresses, so one call updates the pair.
        responseAddresses = await this.ContactApi.Value.ChangeAddressesByPersonidAndAddressesAsync(this.PersonId, addresses, CancellationToken.None);

        // With the same-address flag the response is read from the postal entry, since the
        // residential entry was removed before sending.
        if (addresses.IsResidentialSameAsPostal)
        {
            responseAddress = responseAddresses?.Postal;
        }
        else
        {
            responseAddress = this.ContactPosition == 0
                ? responseAddresses?.Postal
                : responseAddresses?.Residential;
        }

        // Example: position 0 applies the postal response to the postal address; any other
        // position applies the residential response to the residential address.
        var result = await this.ApplyContactResponseAsync(
            this.ContactPosition == 0 ? addresses.Postal : addresses.Residential,
            responseAddress);

        // A rejected response leaves the cached pair and the shared info unchanged.
        if (!result)
        {
            return;
        }

        // Contact ids are copied from the response so later calls refer to the stored records.
        if (addresses.Residential != null)
        {
            addresses.Residential.ContactId = responseAddresses?.Residential?.ContactId;
        }

        if (addresses.Postal != null)
        {
            addresses.Postal.ContactId = responseAddresses?.Postal?.ContactId;
        }

        this.standardAddressContact = addresses;

        // After a delete, Contact is still marked cleared, so the delete follow-up runs; a save
        // sets IsCleared to false and takes the other branch.
        if (this.Contact != null && this.Contact.IsCleared)
        {
            await this.RunAfterDeleteAsync(showErrors, responseAddress?.OfflineConfirmation);
        }
        else
        {
            await this.RunAfterSaveAsync(showErrors, responseAddress?.OfflineConfirmation);
        }
    }

    /// <summary>
    /// Sets the postal address.
    /// </summary>
    private void SetPostalAddress()
    {
        this.postalContact = this.standardAddressContact?.Postal;
        // Copying is allowed only when a postal address exists and AddressChecks.IsUnusableAddress
        // returns true for it.
        this.CanCopyFromPostal = this.postalContact != null && AddressChecks.IsUnusableAddress(this.postalContact);
    }

    /// <summary>
    /// Populate postal address fields.
    /// </summary>
    private void PopulateAddressField()
    {
        // Without a captured postal address there is nothing to copy, so the fields stay as they
        // are.
        if (this.postalContact == null)
        {
            return;
        }

        this.AddressLine1 = this.postalContact.AddressLine1;
        this.AddressLine2 = this.postalContact.AddressLine2;
        this.Suburb = this.postalContact.Suburb;
        this.PostCode = this.postalContact.PostCode;
        this.AddressLine3 = this.postalContact.AddressLine3;
        this.State = this.postalContact.State;
    }

    private bool IsAddressLine1Valid(AddressEditViewModel model)
    {
        // Empty lines pass, and so do all lines for any position other than Availability2.Limited;
        // otherwise the line fails if it contains a blocked term.
        if (this.ContactPosition == Availability2.Limited && !string.IsNullOrEmpty(model.AddressLine1))
        {
            return !AddressChecks.ContainsBlockedTerm(model.AddressLine1);
        }

        return true;
    }

    private bool IsAddressLine2Valid(AddressEditViewModel model)
    {
        // Same rule as IsAddressLine1Valid, applied to the second address line.
        if (this.ContactPosition == Availability2.Limited && !string.IsNullOrEmpty(model.AddressLine2))
        {
            return !AddressChecks.ContainsBlockedTerm(model.AddressLine2);
        }

        return true;
    }

    private bool IsAddressLine3Valid(AddressEditViewModel model)
    {
        // Same rule as IsAddressLine1Valid, applied to the third address line.
        if (this.ContactPosition == Availability2.Limited && !string.IsNullOrEmpty(model.AddressLine3))
        {
            return !AddressChecks.ContainsBlockedTerm(model.AddressLine3);
        }

        return true;
    }
}
