/*
 * Handles one app URL. When the incoming url equals a string-table entry, it resolves a second
 * entry against the configured web base and asks the redirect service to open the result. If the
 * redirect does not happen, an unexpected exception shows a generic snackbar. A Refit API
 * exception or a plain false result shows a force-logout prompt instead, and accepting that prompt
 * navigates away and ends the session.
 */
using Bravavel.Mobile.MyBravavel.Core.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims;

internal sealed class ClaimEstimateRedirector : ViewModelBase, IUrlHandler, IAccountActions
{
    private const string ClaimEstimatePath = "/claims/claim-estimate";
    private readonly Lazy<IRedirectService> redirectService;
    private readonly Lazy<IUserFeedbackService> userFeedbackService;
    private readonly Lazy<INavigationService> navigationService;
    private readonly Lazy<IConfigurationService> configurationService;
    private readonly Lazy<ISessionService> sessionService;
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

    public ClaimEstimateRedirector(Lazy<IRedirectService> service1, Lazy<IUserFeedbackService> service2, Lazy<INavigationService> service3, 
        Lazy<IConfigurationService> service4, Lazy<ISessionService> service5, Lazy<IMainThreadDispatcher> service6)
    {
        this.redirectService = service1;
        this.userFeedbackService = service2;
        this.navigationService = service3;
        this.configurationService = service4;
        this.sessionService = service5;
        this.mainThreadDispatcher = service6;
    }

    /// <summary>
    /// Returns true only when the url matched and the open was attempted, and false otherwise so
    /// the url is left to other handlers; querystring and isPopup are not read.
    /// </summary>
    public async Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> querystring, bool isPopup)
    {
        if (url == StringTable3.Get(47609))
        {
            Uri value = await this.configurationService.Value.GetUriAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.MyBravavelWebBase);
            Uri uri = new Uri(value, StringTable3.Get(47612));
            await this.OpenClaimEstimateAsync(uri.AbsoluteUri);
            return true;
        }

        return false;
    }

    private async Task OpenClaimEstimateAsync(string url)
    {
        bool isRedirected = false;
        bool isUnexpectedError = false;
        // Every exception is caught here, so none reaches the caller, and the finally block alone
        // picks the feedback.
        try
        {
            isRedirected = await this.redirectService.Value.RedirectToMyBravavelUrlAsync(url, true, true, true);
        }
        catch (Exception e)
        {
            // A Refit.ApiException counts as expected and, like a false result, ends in the logout
            // prompt.
            isUnexpectedError = e is not Refit.ApiException;
        }
        finally
        {
            if (!isRedirected)
            {
                if (isUnexpectedError)
                {
                    this.userFeedbackService.Value.ShowSnackBar(AppResources.GenericError, SnackBarStyle.Default, null, null, false);
                }
                else
                {
                    this.ShowForceLogoutMessage();
                }
            }
        }
    }

    private void ShowForceLogoutMessage()
    {
        this.userFeedbackService.Value.ShowMessage(
            AppResources.ForceLogoutSsoMessage,
            AppResources.ForceLogoutSsoTitle,
            AppResources.ForceLogoutSsoButtonCaption,
            AppResources.ForceLogoutSsoCancelCaption,
            (success) => this.OnForceLogoutMessageClosed(success));
    }

    private async Task LogoutAndNavigateAsync()
    {
        // Navigation is started before logout, with a 100 ms pause between the two.
        this.navigationService.Value.NavigateTo(StringTable3.Get(47599), BenefitType.Extras);
        await Task.Delay(100);
        await this.sessionService.Value.LogoutAsync();
    }

    /// <summary>
    /// This is async void because it runs as the message callback; a false result (prompt
    /// dismissed) leaves the session untouched.
    /// </summary>
    private async void OnForceLogoutMessageClosed(bool success)
    {
        if (!success)
        {
            return;
        }

        await this.LogoutAndNavigateAsync();
    }
}
