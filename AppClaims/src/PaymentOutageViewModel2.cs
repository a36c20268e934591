using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using System;

namespace App.Claims;

/// <summary>
/// Payment outage view model class.
/// </summary>
public sealed class PaymentOutageViewModel2 : DeactivatableBase
{
    /// <summary>
    /// The view key.
    /// </summary>
    public const string PaymentsOutageName = "payments.outage";
    /// <summary>
    /// Each dependency is resolved only on its first .Value access, so building this view model
    /// does not build these services.
    /// </summary>
    private readonly Lazy<NavigationService> navigationService;
    private readonly Lazy<IHelpContentRenderer> helpContentRenderer;
    private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
    private readonly Lazy<IAnalyticsTracker> analyticsTracker;
    /// <summary>
    /// Both commands are created on first read of their property and the same instance is returned
    /// afterwards.
    /// </summary>
    private RelayCommand backCommand;
    private RelayCommand callCommand;

    /// <summary>
    /// Initializes a new instance of the <see cref="PaymentOutageViewModel2"/> class.
    /// </summary>
    /// <param name="navigationService">The navigation service.</param>
    /// <param name="helpContentRenderer">The help content renderer.</param>
    /// <param name="deviceCapabilities">The device capabilities.</param>
    /// <param name="analyticsTracker">The analytics tracker.</param>
    public PaymentOutageViewModel2(Lazy<NavigationService> navigationService, Lazy<IHelpContentRenderer> helpContentRenderer, Lazy<IDeviceCapabilities> deviceCapabilities, Lazy<IAnalyticsTracker> analyticsTracker)
    {
        this.navigationService = navigationService;
        this.helpContentRenderer = helpContentRenderer;
        this.deviceCapabilities = deviceCapabilities;
        this.analyticsTracker = analyticsTracker;
    }

    /// <summary>
    /// Gets the back command.
    /// </summary>
    public RelayCommand BackCommand => backCommand ?? (backCommand = new RelayCommand(GoBack));

    /// <summary>
    /// Gets the Call command.
    /// </summary>
    public RelayCommand CallCommand => callCommand ?? (callCommand = new RelayCommand(CallSupport));

    /// <summary>
    /// Gets the styled text.
    /// </summary>
    public string StyledText => helpContentRenderer.Value.GetStyledHtml(AppResources.PaymentOutageText, null);

    /// <summary>
    /// Go back to previous page.
    /// </summary>
    private void GoBack()
    {
        // Navigation is resolved only here, when the user first goes back.
        navigationService.Value.GoBack();
    }

    /// <summary>
    /// Calls the support number.
    /// </summary>
    private void CallSupport()
    {
        // The event is logged before the call is placed, so it is recorded even if placing the
        // call throws.
        analyticsTracker.Value.LogEvent(AnalyticsEvents.PaymentOutageCall, null, false, false, null);
        deviceCapabilities.Value.MakeACall(AppResources.PaymentOutageCallNumber);
    }
}
