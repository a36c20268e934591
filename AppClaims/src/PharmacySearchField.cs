/*
 * View model for a pharmacy search by name and postcode, built on the validation rules of
 * ViewModelBase2. The constructor registers three rules: a name is required, the postcode must be
 * four characters long, and it may hold only digits. GetResultsAsync passes the current field
 * values to ProviderNameField.SearchByNameAsync. That method validates this field, reports the
 * search start and end to the parent host while it is still alive, calls the provider API and
 * returns a ProviderLookupResult. Clear empties both fields with validation switched off around
 * the change.
 */
using System.Text.RegularExpressions;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims;

/// <summary>
/// Search for a pharmacy by name and postcode.
/// </summary>
public sealed class PharmacySearchField : ViewModelBase2<PharmacySearchField>, IProviderNumberViewModel
{
    /// <summary>
    /// Anchored digits-only pattern, so an empty string also matches; the exact four-character
    /// length comes from the separate length rule.
    /// </summary>
    private static readonly Lazy<Regex> NumbersRegex = new Lazy<Regex>(() => new Regex("^[0-9]*$"));
    private readonly WeakReference<ISearchStateHost> parent;
    private readonly Lazy<IAnalyticsTracker> analyticsTracker;
    private readonly Lazy<IProviderApi> providerApi;
    private readonly Lazy<ILoggingService> loggingService;
    private string providerPharmacy;
    private string postCode;

    public PharmacySearchField(ISearchStateHost parent, Lazy<IAnalyticsTracker> analyticsTracker, Lazy<ClaimFlowContext> claimFlowContext, Lazy<IProviderApi> providerApi, Lazy<ILoggingService> loggingService)
        : base(analyticsTracker, claimFlowContext)
    {
        // Held weakly so that this field does not keep its host alive; the shared search skips the
        // host callbacks once the host is gone.
        this.parent = new WeakReference<ISearchStateHost>(parent);
        this.analyticsTracker = analyticsTracker;
        this.providerApi = providerApi;
        this.loggingService = loggingService;

        this.AddValidationRule(vm => vm.ProviderPharmacy, vm => !string.IsNullOrEmpty(vm.ProviderPharmacy), AppResources.ClaimScreenValidProviderPharmacyNameRequired);
        // A null postcode fails this rule, because a null length never equals 4.
        this.AddValidationRule(vm => vm.PostCode, vm => vm.PostCode?.Length == 4, AppResources.ClaimScreenPostCodeLength);
        // A null or empty postcode is tested as an empty string and passes, so only the length
        // rule reports it; "12a4" passes the length rule but fails here.
        this.AddValidationRule(vm => vm.PostCode, vm => NumbersRegex.Value.IsMatch(string.IsNullOrEmpty(vm.PostCode) ? string.Empty : vm.PostCode), AppResources.ClaimScreenValidPostCodeRequired);
    }

    public string ProviderPharmacy
    {
        get => this.providerPharmacy;
        set => this.SetProperty(ref this.providerPharmacy, value);
    }

    public string PostCode
    {
        get => this.postCode;
        set => this.SetProperty(ref this.postCode, value);
    }

    public void Clear()
    {
        // Validation is suspended while both fields are blanked and switched back on afterwards.
        this.ValidationDisabled = true;
        this.ProviderPharmacy = string.Empty;
        this.PostCode = string.Empty;
        this.ValidationDisabled = false;
    }

    public Task<ProviderLookupResult> GetResultsAsync(long latestVersion, CancellationToken cancellationToken)
    {
        // Uses the provider name search, with the pharmacy name passed as the name.
        return ProviderNameField.SearchByNameAsync(this, this.parent, this.ProviderPharmacy, this.PostCode, latestVersion, this.providerApi, this.analyticsTracker, this.loggingService, cancellationToken);
    }
}
