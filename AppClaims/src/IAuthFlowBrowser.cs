/*
 * An OIDC client browser that also reports whether an auth flow is running, and is disposable.
 */
using Android.Content;
using AndroidX.Fragment.App;
using System;

namespace App.Claims
{
    public interface IAuthFlowBrowser : IdentityModel.OidcClient.Browser.IBrowser, System.IDisposable
    {
        bool IsInAuthFlow { get; }
    }
}
