/*
 * Loads web redirect entries from configuration, filters them for the current membership session,
 * and opens the chosen URL in the device's web page or in-app web view. GetWebRedirectsAsync keeps
 * only entries whose permission the session holds, then drops offers entries for pre-start
 * sessions and, when the Student flag is off, cover entries needing online authorization.
 * RedirectToUrlAsync picks one entry of a given item type and passes it to
 * RedirectToMyBravavelUrlAsync, which wraps ResolveUrlAsync in an optional wait indicator.
 * ResolveUrlAsync builds an absolute, base-relative or token-bearing SSO URI and keeps the web
 * base in webBaseUri between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    internal sealed class RedirectService : IRedirectService
    {
        private const string SsoUrlFormat = "sso?token={0}&ReturnUrl={1}";
        private const string OnceOffPaymentPath = "payment/once-off-payment";

        // parameterized
        private const string LoyaltyLoginForm = "<form action='{0}' method='POST' name='loyaltyLogin'><input type='hidden' name='loyaltyToken' value='{1}'></form><script>window.onload = function(){{document.loyaltyLogin.submit();}}</script>";

        /// <summary>
        /// Each dependency is resolved only on its first Value access, so unused services are never
        /// created.
        /// </summary>
        private readonly Lazy<IDeviceService> deviceService;
        private readonly Lazy<ISiblingTokenIssuer> siblingTokenIssuer;
        private readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IMembershipSession> membershipSession;
        /// <summary>
        /// Shared between calls: the non-SSO path refetches it on every call, while the SSO path
        /// fetches it only if it is still null.
        /// </summary>
        private Uri webBaseUri;

        public RedirectService(
            Lazy<IDeviceService> deviceService,
            Lazy<ISiblingTokenIssuer> siblingTokenIssuer,
            Lazy<IConfigurationService> configurationService,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMembershipSession> membershipSession)
        {
            this.deviceService = deviceService;
            this.siblingTokenIssuer = siblingTokenIssuer;
            this.configurationService = configurationService;
            this.exceptionLogger = exceptionLogger;
            this.userFeedbackService = userFeedbackService;
            this.membershipSession = membershipSession;
        }

        /// <summary>
        /// Returns null when any step throws, and an empty list when configuration yields no
        /// entries, so callers can tell a failure from an empty result.
        /// </summary>
        public async Task<List<RedirectUrlData>> GetWebRedirectsAsync()
        {
            try
            {
                var redirects = await this.configurationService.Value
                    .GetWebRedirectUrlManageCoverAsync(ConfigurationKeys.MyBravavelWebRedirectUrlsDataKey);

                var filteredList = this.FilterByPermissions(redirects);
                // An empty result is returned as is, which skips the session and feature flag
                // checks.
                if (filteredList == null || !filteredList.Any())
                {
                    return filteredList;
                }

                if (this.membershipSession.Value.IsPreStart)
                {
                    filteredList.RemoveAll(item => item.RedirectSectionType == RedirectSectionTypes.OffersSection);
                }

                var isRedirectionEnabled =
                    await this.configurationService.Value.IsFeatureOnAsync(CardFlags.Student, true);
                // With the Student card flag off, cover entries that need online authorization are
                // removed, while other cover entries stay.
                if (!isRedirectionEnabled)
                {
                    filteredList.RemoveAll(item => item.RedirectSectionType == RedirectSectionTypes.CoverSection &&
                                               item.AccessPermission == SecurityPermissions.AccessOnlineAuthorization);
                }

                return filteredList;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true only when a URI was resolved and handed to the device; the wait indicator
        /// is dismissed in the finally block even if resolution throws.
        /// </summary>
        public async Task<bool> RedirectToMyBravavelUrlAsync(
            string path,
            bool isMyBravavelUrl,
            bool isWebSso,
            bool showWait = true)
        {
            Uri uri;
            try
            {
                if (showWait)
                {
                    await this.userFeedbackService.Value.ShowWaitAsync();
                }

                uri = await this.ResolveUrlAsync(path, isWebSso, isMyBravavelUrl);
            }
            finally
            {
                if (showWait)
                {
                    await this.userFeedbackService.Value.DismissWaitAsync();
                }
            }

            if (uri != null)
            {
                this.deviceService.Value.ShowWebPage(uri, false);
            }

            return uri != null;
        }

        public async Task<bool> RedirectToUrlAsync(RedirectItemType itemType)
        {
            var redirects = await this.GetWebRedirectsAsync();
            // Null means loading the redirects failed, so nothing is opened.
            if (redirects == null)
            {
                return false;
            }

            var redirectiveUrls = redirects
                .Where(item => item.RedirectItemType == itemType);

            // Among entries of the requested type, only the first whose URL equals the fixed table
            // string is used; any other URL gives false.
            var matchedUrl = redirectiveUrls.FirstOrDefault(item => item.WebRedirectUrl.Equals(StringTable3.Get(164780)));

            if (matchedUrl == null)
            {
                return false;
            }

            return await this.RedirectToMyBravavelUrlAsync(
                matchedUrl.WebRedirectUrl,
                matchedUrl.IsMyBravavelUrl,
                matchedUrl.IsMyBravavelWebSso,
                true);
        }

        /// <summary>
        /// Exceptions from token issuance propagate to the caller, but only after the wait
        /// indicator is dismissed.
        /// </summary>
        public async Task<bool> RedirectToLoyaltyAsync(
            string targetUrl,
            string windowTitle,
            bool showWait = true)
        {
            if (showWait)
            {
                await this.userFeedbackService.Value.ShowWaitAsync();
            }

            string token;
            try
            {
                token = await this.siblingTokenIssuer.Value
                    .IssueSiblingTokenAsync(SiblingTokenKind.Loyalty, System.Threading.CancellationToken.None);
            }
            finally
            {
                if (showWait)
                {
                    await this.userFeedbackService.Value.DismissWaitAsync();
                }
            }

            // A null or empty token opens nothing and returns false.
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            // The target URL and token fill the first and second placeholders of the table format
            // string, and the result is shown as content rather than loaded as an address.
            var content = string.Format(StringTable3.Get(37634), targetUrl, token);
            this.deviceService.Value.OpenContentsInAppWebView(content, windowTitle, true);
            return true;
        }

        private async Task<Uri> ResolveUrlAsync(
            string path,
            bool isWebSso,
            bool isMyBravavelUrl)
        {
            try
            {
                // Non-MyBravavel paths must be absolute; a relative path makes the Uri constructor
                // throw, which the catch below logs and turns into null.
                if (!isMyBravavelUrl)
                {
                    return new Uri(path);
                }

                // Non-SSO links, or any link while redirects are enabled, get no token; the path
                // is resolved against the base by standard relative URI rules, so a base without a
                // trailing slash loses its last segment.
                if (!isWebSso || this.configurationService.Value.IsRedirectEnabled)
                {
                    this.webBaseUri = await this.configurationService.Value.GetUriAsync(ConfigurationKeys.MyBravavelWebBase);
                    return new Uri(this.webBaseUri, path);
                }

                // make sure base is there otherwise there's not much we can do
                if (this.webBaseUri == null)
                {
                    this.webBaseUri = await this.configurationService.Value.GetUriAsync(ConfigurationKeys.MyBravavelWebBase);
                }

                // we want relative URLs to automatically log user in
                var ssoToken = await this.siblingTokenIssuer.Value.IssueSiblingTokenAsync(
                        SiblingTokenKind.Primary,
                        System.Threading.CancellationToken.None)
                    .ConfigureAwait(false);

                // A null token makes the whole resolution return null, so the caller reports
                // false.
                if (ssoToken == null)
                {
                    return null;
                }

                // Token and path fill the table format string, which is then resolved against the
                // cached base.
                var trustedUrl = string.Format(StringTable3.Get(164747), ssoToken, path);
                var uri = new Uri(this.webBaseUri, trustedUrl);

                return uri;
            }
            catch (Exception e)
            {
                // Configuration, token and URI errors are all logged here and end in a null result
                // instead of an exception.
                await this.exceptionLogger.Value.LogHandledExceptionAsync(e);
            }

            return null;
        }

        /// <summary>
        /// Returns a new list: null input gives an empty list, entries with no permission are
        /// always excluded, and HasFlag keeps an entry only when every bit of its permission is set
        /// in the session's permissions, so an entry needing two flags is dropped if the session
        /// holds just one.
        /// </summary>
        private List<RedirectUrlData> FilterByPermissions(IList<RedirectUrlData> redirects)
        {
            if (redirects == null)
            {
                return new List<RedirectUrlData>();
            }

            var securityPermissions = this.membershipSession.Value.Permissions;
            return redirects
                .Where(item => item.AccessPermission != null
                               && securityPermissions.HasFlag(item.AccessPermission))
                .ToList();
        }
    }
}
