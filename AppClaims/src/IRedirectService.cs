namespace App.Claims
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model;

    /// <summary>
    /// Service to deal with external redirects.
    /// </summary>
    public interface IRedirectService
    {
        /// <summary>
        /// Get web redirects.
        /// </summary>
        /// <returns>List of redirect items.</returns>
        Task<List<RedirectUrlData>> GetWebRedirectsAsync();

        /// <summary>
        /// Redirects to mybupa url.
        /// </summary>
        /// <param name="itemCode">Reference of the MyBravavel redirect item.</param>
        /// <param name="dontShowPrestartMessage">
        /// Whether or not to skip the first screen Prestart screen describing the
        /// webview.
        /// </param>
        /// <param name="useOidUrl">Add token to the url or not.</param>
        /// <param name="skipUrlPlaceholder">Skip url replacement.</param>
        /// <returns>A task containing a value representing processing had any errors.</returns>
        Task<bool> RedirectToMyBravavelUrlAsync(string itemCode, bool dontShowPrestartMessage, bool useOidUrl, bool skipUrlPlaceholder = true);

        /// <summary>
        /// Redirect to url.
        /// </summary>
        /// <param name="itemRedirectId">The m redirect item representing the click Item.</param>
        /// <returns>A redirected token.</returns>
        Task<bool> RedirectToUrlAsync(RedirectItemType itemRedirectId);

        /// <summary>
        /// Redirect to loyalty url.
        /// </summary>
        /// <param name="url">Url to redirect.</param>
        /// <param name="title">Site title.</param>
        /// <param name="dontShowPrestartMessage">
        /// Whether or not to skip the first screen Prestart screen describing the
        /// webview.
        /// </param>
        /// <returns>
        /// A task containing a value representing processing had any errors.
        /// </returns>
        Task<bool> RedirectToLoyaltyAsync(string url, string title, bool dontShowPrestartMessage = true);
    }
}
