/*
 * Supplies the always-visible rewards tile on the home screen and sends the user to a loyalty web
 * page when it is tapped. A tap runs RedirectRewards on the thread pool. RedirectRewards points
 * loyalty-type entries in the web redirect list at the remotely configured loyalty URL, then opens
 * the first entry through OpenRedirectAsync. OpenRedirectAsync picks the loyalty or general
 * redirect by comparing the URL with the lazily fetched callback URL, logs an analytics event for
 * a matching title, and shows an error dialog when no redirect happened.
 */
namespace App.Claims;

using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Refit;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

public sealed class RewardsHomeScreenItem : HomeScreenViewModelBase, AlertingItem, IDisposable, INotifyPropertyChanged
{
    const string OffersPath = "/offers";
    private readonly Lazy<ISharedMessenger> _sharedMessenger;
    private readonly Lazy<IMyBravavelRedirector> _redirector;
    private readonly Lazy<IRemoteConfiguration> _remoteConfiguration;
    private readonly Lazy<ILoggingService> _loggingService;
    private readonly Lazy<IExtendedDialogService> _dialogService;
    /// <summary>
    /// Fetches the loyalty callback URL once, on first access in OpenRedirectAsync; later accesses
    /// await the same task and reuse its result.
    /// </summary>
    private readonly Lazy<Task<string>> _loyaltyCallbackUrl;
    private readonly Lazy<IAnalyticsTracker> _analyticsTracker;
    private readonly string _primaryNavigationPath;
    // The card for this item.
    private readonly HomeScreenItem _homeScreenItem = new HomeScreenItem(HomeScreenItemType.Standard)
    {
        Title = AppResources.RewardsTitle,
        Description = AppResources.RewardsSubTitle,
        TileIcon = HomeScreenIcon.Rewards,
        OrderSequence = HomeScreenOrder.GetHealthInsightsLoyalty
    };

    public RewardsHomeScreenItem(
                        Lazy<MembershipService> membershipService,
                        Lazy<INavigationService> navigationService,
                        Lazy<ISharedMessenger> sharedMessenger,
                        Lazy<ILoggingService> loggingService,
                        Lazy<IMyBravavelRedirector> redirector,
                        Lazy<IRemoteConfiguration> remoteConfiguration,
                        Lazy<IAnalyticsTracker> analyticsTracker,
                        Lazy<IExtendedDialogService> dialogService)
        : base(membershipService, navigationService, sharedMessenger, loggingService)
    {
        _sharedMessenger = sharedMessenger;
        _loggingService = loggingService;
        _analyticsTracker = analyticsTracker;
        _redirector = redirector;
        _remoteConfiguration = remoteConfiguration;
        _dialogService = dialogService;

        _loyaltyCallbackUrl = new Lazy<Task<string>>(() => _remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.LoyaltyCallbackUrl));
        StartInitialization();
    }

    /// <inheritdoc />
    public override bool IsVisible => true;

    /// <inheritdoc />
    protected override string PrimaryNavigationPath => _primaryNavigationPath;

    /// <inheritdoc />
    public override HomeScreenItem HomeScreenItem => _homeScreenItem;

    /// <inheritdoc />
    protected override Task UpdateDetailsAsync()
    {
        // Nothing to refresh, since the tile's title, description and icon are fixed in the field
        // initializer.
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    protected override void PrimaryNavigationAction()
    {
        // The tap handler returns at once without awaiting, and RedirectRewards catches and logs
        // its own exceptions.
        Task.Run(RedirectRewards).ConfigureAwait(false);
    }

    private async Task RedirectRewards()
    {
        try
        {
            var webRedirects = await _redirector.Value.GetWebRedirectsAsync().ConfigureAwait(false);

            if (webRedirects != null)
            {
                if (webRedirects != null)
                {
                    var loyaltyUrl = await _remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.LoyaltyCallbackUrl).ConfigureAwait(false);

                    // An entry whose URL is empty or contains "/loyalty" is changed on the same
                    // object to the configured loyalty URL, with both MyBravavel flags cleared.
                    // OpenRedirectAsync then matches it against the callback URL and takes the
                    // loyalty branch. ToList forces the rewrite before the first entry is read.
                    webRedirects = webRedirects.Select(webview =>
                    {
                        if (string.IsNullOrEmpty(webview.WebRedirectUrl) || webview.WebRedirectUrl.Contains("/loyalty"))
                        {
                            webview.WebRedirectUrl = loyaltyUrl;
                            webview.IsMyBravavelUrl = false;
                            webview.IsMyBravavelWebSso = false;
                        }

                        return webview;
                    }).ToList();
                }

                // Only the first entry is opened; an empty list opens nothing and shows no dialog.
                var loyaltyRedirect = webRedirects.FirstOrDefault();

                if (loyaltyRedirect != null)
                {
                    // Passing forceRefresh false and allowFallback true means a failed redirect
                    // shows the error dialog.
                    await OpenRedirectAsync(loyaltyRedirect.WebRedirectUrl, loyaltyRedirect.IsMyBravavelUrl, loyaltyRedirect.IsMyBravavelWebSso, false, true, loyaltyRedirect.Title).ConfigureAwait(false);
                }
            }
        }
        catch (Exception exception)
        {
            await LazyLoggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
        }
    }

    private async Task OpenRedirectAsync(string url, bool isMyBravavelUrl, bool isMyBravavelWebSso, bool forceRefresh = false, bool allowFallback = true, string? title = null)
    {
        var redirected = false;
        var isSmsTrackingEligible = false;

        try
        {
            var isConfigRedirectMappingEnabled = await _loyaltyCallbackUrl.Value;

            // Only a URL equal to the cached callback URL takes the loyalty redirect; any other
            // URL goes through the general redirect with its own flags.
            if (url == isConfigRedirectMappingEnabled)
            {
                redirected = await _redirector.Value.RedirectToLoyaltyAsync(url, title, true).ConfigureAwait(false);
            }
            else
            {
                redirected = await _redirector.Value.RedirectToMyBravavelUrlAsync(url, isMyBravavelUrl, isMyBravavelWebSso, allowFallback).ConfigureAwait(false);
            }

            // Reached only when the redirect call did not throw, and it does not wait for the
            // analytics work.
            LogMatchingRedirect(title);
        }
        catch (Exception exception)
        {
            await _loggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            // An ApiException leaves the flag false and any other exception sets it; the error
            // dialog receives this value.
            isSmsTrackingEligible = !(exception is ApiException);
        }
        finally
        {
            // The dialog appears both when the redirect returns false and when it throws, unless
            // forceRefresh is set.
            if (!redirected && !forceRefresh)
            {
                await MessageDialogExtensions.ShowSomethingWentWrongAsync(_dialogService, isSmsTrackingEligible).ConfigureAwait(false);
            }
        }
    }

    private void LogMatchingRedirect(string? title)
    {
        // Runs unawaited and fetches the redirect list again. The event is logged only if some
        // entry's Title equals the given title and the event name is not empty.
        Task.Run(async () =>
        {
            var webRedirects = await _redirector.Value.GetWebRedirectsAsync().ConfigureAwait(false);

            if (webRedirects.FirstOrDefault(link => link.Title == title) != null)
            {
                var eventName = AnalyticsEvents.RewardsRedirect;

                if (!string.IsNullOrEmpty(eventName))
                {
                    _analyticsTracker.Value.LogEvent(eventName, null);
                }
            }
        });
    }
}
