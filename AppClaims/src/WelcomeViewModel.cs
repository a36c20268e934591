/*
 * Exposes a command that logs an analytics event and then navigates, resolving both services only
 * when the command first runs.
 */
namespace App.Claims;

using CommunityToolkit.Mvvm.Input;
using System;

public sealed class WelcomeViewModel : ViewModelBase
{
    public const string WelcomeKey = "bluekey.welcome";
    private readonly Lazy<IAnalyticsService> analytics;
    private readonly Lazy<IBackstackNavigationService> navigationService;
    private RelayCommand? welcomeCommand;

    public WelcomeViewModel(Lazy<IAnalyticsService> analytics, Lazy<IBackstackNavigationService> navigationService)
    {
        this.analytics = analytics;
        this.navigationService = navigationService;
    }

    /// <summary>
    /// Built on first access, then the same instance is returned every time.
    /// </summary>
    public RelayCommand GetStartedCommand => this.welcomeCommand ??= new RelayCommand(this.OnHomeItemClick);

    private void OnHomeItemClick()
    {
        // The event name and the navigation target both come from string tables.
        this.analytics.Value.LogEvent(StringTable.Text041, null, false, false, null);
        this.navigationService.Value.NavigateTo(StringTable3.Get(40977), true);
    }
}
