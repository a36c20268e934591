/*
 * Maps each account management action to an event address whose path segment is the action's enum
 * name. The static constructor caches each action's ToString text and the publish host once, then
 * builds DefaultRedirect from them. GetAccountActionMessage picks the cached segment for an action
 * and wraps it in the same https format.
 */
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;

namespace App.Claims;

/// <summary>
/// Builds the event addresses for the account management actions
/// </summary>
internal static class AccountMessages
{
    private const string EnvironmentTypeProd = "PROD";
    private const string TealiumProfileProd = "<prod-app-id>";

    private static readonly string DeleteAccountEvent;
    private static readonly string ExternalLoginEvent;
    private static readonly string PublishUrl;
    private static readonly string UpdateEmailEvent;
    private static readonly string UpdateMobileEvent;
    private static readonly string UpdatePasswordEvent;

    public const string ApplicationId = "<app-id>";
    public static readonly string[] FallbackEndpoints;
    public static readonly string[] SecondaryEndpoints;
    public static readonly string DefaultRedirect;

    /// <summary>
    /// Initializes static members of the <see cref="AccountMessages"/> class.
    /// </summary>
    static AccountMessages()
    {
        // Each event segment is the enum member's name, so UpdateEmail yields "UpdateEmail";
        // renaming an enum member changes its address.
        ExternalLoginEvent = AccountManageAction.ExternalLogin.ToString();
        UpdateEmailEvent = AccountManageAction.UpdateEmail.ToString();
        UpdateMobileEvent = AccountManageAction.UpdateMobile.ToString();
        DeleteAccountEvent = AccountManageAction.DeleteAccount.ToString();
        UpdatePasswordEvent = AccountManageAction.UpdatePassword.ToString();

        PublishUrl = "my.appsdna.obvetra.com/api/v2/apps";

        FallbackEndpoints = new[]
        {
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
        };

        SecondaryEndpoints = new[]
        {
            string.Empty,
            string.Empty
        };

        // PublishUrl and ExternalLoginEvent are assigned earlier in this constructor; if this line
        // moved above them, the interpolation would see null fields and leave those segments
        // empty.
        DefaultRedirect = $"https://{PublishUrl}/{TealiumProfileProd}/{ExternalLoginEvent}/events";
    }

    /// <summary>
    /// Gets the obvetra event string based on the action
    /// </summary>
    /// <param name="action">Account action</param>
    /// <returns>Obvetra event string</returns>
    public static string GetAccountActionMessage(AccountManageAction action)
    {
        // An action outside the five cases keeps this empty value, giving an address with an empty
        // event segment, like .../apps/{profile}//events.
        string eventType = string.Empty;
        switch (action)
        {
            case AccountManageAction.DeleteAccount:
                eventType = DeleteAccountEvent;
                break;
            case AccountManageAction.UpdateEmail:
                eventType = UpdateEmailEvent;
                break;
            case AccountManageAction.UpdateMobile:
                eventType = UpdateMobileEvent;
                break;
            case AccountManageAction.UpdatePassword:
                eventType = UpdatePasswordEvent;
                break;
            case AccountManageAction.ExternalLogin:
                eventType = ExternalLoginEvent;
                break;
        }

        // Uses the same format as DefaultRedirect, so passing ExternalLogin returns a string equal
        // to DefaultRedirect.
        return $"https://{PublishUrl}/{TealiumProfileProd}/{eventType}/events";
    }
}
