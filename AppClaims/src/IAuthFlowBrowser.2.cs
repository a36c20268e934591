using System;
using IdentityModel.OidcClient.Browser;

namespace App.Claims
{
    /// <summary>
    /// Browser used for the authentication flow.
    /// </summary>
    public interface IAuthFlowBrowser : IBrowser, IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the authentication flow is in progress.
        /// </summary>
        bool IsInAuthFlow { get; }
    }
}
