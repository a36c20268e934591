using System;
using CommunityToolkit.Mvvm.Input;

#nullable enable
namespace App.Claims;

/// <summary>
///     Welcome screen view model.
/// </summary>
public sealed class WelcomeViewModel : DeactivatableBase
{
    /// <summary>
    ///     Welcome Page.
    /// </summary>
    public const string WelcomeKey = "bluekey.welcome";
    /// <summary>
    /// Lazy defers building the tracker and navigation service until GetStarted first runs.
    /// </summary>
    private readonly Lazy<IAnalyticsTracker> analyticsTracker;
    private readonly Lazy<INavigationService> navigationService;
    /// <summary>
    /// Created on first read of GetStartedCommand and then reused, so the view always binds to the
    /// same command instance.
    /// </summary>
    private RelayCommand? getStartedCommand;

    /// <summary>
    ///     Initializes a new instance of the <see cref="WelcomeViewModel"/> class.
    /// </summary>
    /// <param name="analyticsTracker">The Analytics Service.</param>
    /// <param name="navigationService">The Navigation Service.</param>
    public WelcomeViewModel(Lazy<IAnalyticsTracker> analyticsTracker, Lazy<INavigationService> navigationService)
    {
        this.analyticsTracker = analyticsTracker;
        this.navigationService = navigationService;
    }

    /// <summary>
    ///     Get Started command.
    /// </summary>
    public RelayCommand GetStartedCommand => getStartedCommand ??= new(GetStarted);

    private void GetStarted()
    {
        // The event is logged before navigating, so it is recorded even if navigation then fails.
        analyticsTracker.Value.LogEvent(AnalyticsEvents.GetStartedClicked);
        ((NavigationService)navigationService.Value).NavigateTo(ResourceStrings.GetString(11099), true);
    }
}
