/*
 * Hosts a web page for access verification, sending the session id and token as a UTF-8 POST body
 * and watching each navigation until the page reaches the caller-supplied return address. Reaching
 * that address closes with Ok, while back or the toolbar close button close with Canceled. Each
 * result is sent as ActivityResultEventArgs through the shared messenger rather than through
 * SetResult. While resumed, the activity also listens for WrappedMessage; that message stops the
 * page, logs out, finishes and navigates away. Services are resolved lazily from the Autofac
 * container on first use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// ConfigurationChanges lets orientation and keyboard changes reach the running activity
    /// instead of restarting it, and the Secure flag set in OnCreate hides its content from
    /// screenshots.
    /// </summary>
    [Android.App.ActivityAttribute(Theme = "@style/BravavelTheme.Splash", Exported = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class AccessVerificationActivity : WebViewActivity2
    {
        public const string SessionIdExtraKey = "AccessVerificationWebViewActivity.sessionId";

        public const string TokenExtraKey = "AccessVerificationWebViewActivity.token";

        public const string ReturnUrlExtraKey = "AccessVerificationWebViewActivity.returnurl";

        /// <summary>
        /// Each Lazy resolves from ContainerBootstrap.Container only on first Value, so
        /// constructing the activity never touches the container.
        /// </summary>
        private readonly System.Lazy<IParameterExtractor> navigation;

        private readonly System.Lazy<ILogoutService> logoutService;

        private readonly System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        private readonly System.Lazy<IAnalyticsTracker> analyticsTracker;

        private readonly System.Lazy<ISharedMessenger> messenger;

        /// <summary>
        /// sessionId, token and returnUri are filled in OnCreate, written out in
        /// OnSaveInstanceState and read by GetPostRequestBody and IsReturnUrl.
        /// </summary>
        private string sessionId;

        private string token;

        private System.Uri returnUri;

        public AccessVerificationActivity() : base()
        {
            navigation = new System.Lazy<IParameterExtractor>(() => ContainerBootstrap.Container.Resolve<IParameterExtractor>());
            logoutService = new System.Lazy<ILogoutService>(() => ContainerBootstrap.Container.Resolve<ILogoutService>());
            mainThreadDispatcher = new System.Lazy<IMainThreadDispatcher>(() => ContainerBootstrap.Container.Resolve<IMainThreadDispatcher>());
            analyticsTracker = new System.Lazy<IAnalyticsTracker>(() => ContainerBootstrap.Container.Resolve<IAnalyticsTracker>());
            messenger = new System.Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java instance; it builds the same lazy services
        /// as the default constructor.
        /// </summary>
        public AccessVerificationActivity(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            navigation = new System.Lazy<IParameterExtractor>(() => ContainerBootstrap.Container.Resolve<IParameterExtractor>());
            logoutService = new System.Lazy<ILogoutService>(() => ContainerBootstrap.Container.Resolve<ILogoutService>());
            mainThreadDispatcher = new System.Lazy<IMainThreadDispatcher>(() => ContainerBootstrap.Container.Resolve<IMainThreadDispatcher>());
            analyticsTracker = new System.Lazy<IAnalyticsTracker>(() => ContainerBootstrap.Container.Resolve<IAnalyticsTracker>());
            messenger = new System.Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            // A fresh launch must carry a non-empty return URL or OnCreate throws
            // ArgumentNullException, and a non-absolute value makes new Uri throw. When both the
            // bundle and Intent are null, all three fields stay null.
            if (savedInstanceState == null && this.Intent != null)
            {
                sessionId = this.Intent.GetStringExtra(ResourceStrings.GetString(30309));
                token = this.Intent.GetStringExtra(ResourceStrings.GetString(30353));
                string returnUrl = this.Intent.GetStringExtra(ResourceStrings.GetString(30393));
                if (string.IsNullOrEmpty(returnUrl))
                {
                    throw new System.ArgumentNullException(ResourceStrings.GetString(30393));
                }

                returnUri = new System.Uri(returnUrl);
            }
            else if (savedInstanceState != null)
            {
                sessionId = savedInstanceState.GetString(ResourceStrings.GetString(30309));
                token = savedInstanceState.GetString(ResourceStrings.GetString(30353));
                string returnUrl = savedInstanceState.GetString(ResourceStrings.GetString(30393));
                // On restore a missing address leaves returnUri null, so IsReturnUrl then answers
                // false for every page.
                if (!ArrayUtil.IsNullOrEmpty<char>(returnUrl))
                {
                    returnUri = new System.Uri(returnUrl);
                }
            }

            // The flag is added before base.OnCreate so the window is secure from its first frame.
            this.Window?.AddFlags(WindowManagerFlags.Secure);
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Back cancels the whole flow instead of stepping back through the page history.
        /// </summary>
        public override void OnBackPressed()
        {
            Close(Result.Canceled);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(ResourceStrings.GetString(30534), sessionId);
            outState.PutString(ResourceStrings.GetString(30450), token);
            // The full address is saved so that on restore it parses as an absolute Uri and the
            // close-on-return check still fires; when there is none, null is saved.
            outState.PutString(ResourceStrings.GetString(30490), returnUri?.AbsoluteUri);
        }

        /// <summary>
        /// This override returns true whatever the saved state holds.
        /// </summary>
        protected override bool CanLoadOnRestoring(Bundle? savedInstanceState)
        {
            return true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Pairs with the Register in OnResume, so a logout message that arrives while paused
            // is not handled here.
            messenger.Value.Unregister<WrappedMessage>(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            messenger.Value.Register<WrappedMessage>(this, OnLogoutRequested);
        }

        protected override void OnCloseButtonTapped(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // Unlike back, this passes the page's current URL, which Close adds to the result when
            // it is not empty.
            Close(Result.Canceled, this.Browser.Url);
        }

        protected override void OnPageLoading(string url, Bitmap favicon, int progress)
        {
            // The return check runs before base handling, so the return page itself never goes
            // through the base loading path.
            if (IsReturnUrl(url))
            {
                Close(Result.Ok);
                return;
            }

            base.OnPageLoading(url, favicon, progress);
        }

        protected override void OnPageLoaded(string url, string title)
        {
            base.OnPageLoaded(url, title);
            var loadedUri = new System.Uri(url);
            var destinationUri = new System.Uri(Destination);
            // Scheme and query are ignored: host h with path /p matches Destination h/p?x=1. new
            // Uri throws on a relative url.
            if (loadedUri.Host == destinationUri.Host && loadedUri.AbsolutePath == destinationUri.AbsolutePath)
            {
                analyticsTracker.Value.LogEvent(AnalyticsEvents.kfwxcpmcrwlb, null, false, false, null);
            }
        }

        protected override void OnError(string url, WebResourceError error)
        {
            base.OnError(url, error);
            // The single property value is the failing url and the error description joined by a
            // resource string.
            analyticsTracker.Value.LogEvent(AnalyticsEvents.kfwxcpmcrwlc, new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(AnalyticsEvents.kfwxcpmcrwjm, url + ResourceStrings.GetString(30578) + error.Description) }, false, false, null);
        }

        protected override byte[]? GetPostRequestBody()
        {
            // The body is the session id and token joined by fixed strings, encoded as UTF-8; the
            // values are URL-encoded, so a '&', '=' or '+' inside them stays part of its form field.
            // A null id or token adds nothing to the text.
            return Encoding.UTF8.GetBytes(ResourceStrings.GetString(30585) + System.Uri.EscapeDataString(sessionId ?? string.Empty) + ResourceStrings.GetString(30703) + System.Uri.EscapeDataString(token ?? string.Empty));
        }

        private bool IsReturnUrl(string url)
        {
            System.Uri? uri;
            // Relative or malformed addresses are never treated as the return address.
            if (!System.Uri.TryCreate(url, System.UriKind.Absolute, out uri))
            {
                return false;
            }

            if (returnUri != null && uri.Scheme == returnUri.Scheme && uri.Host == returnUri.Host)
            {
                return uri.AbsolutePath == returnUri.AbsolutePath;
            }

            return false;
        }

        private void Close(Result result, string? url = null)
        {
            // OnPageLoading can report the return address more than once, and this guard makes
            // sure only one result message is sent.
            if (this.IsFinishing)
            {
                return;
            }

            // Loading is stopped before Finish so the page does not keep navigating while the
            // activity closes.
            this.Browser.StopLoading();
            this.Finish();
            ActivityResultEventArgs args = string.IsNullOrEmpty(url)
                ? new ActivityResultEventArgs(result)
                : new ActivityResultEventArgs(result, url);

            messenger.Value.Send<ActivityResultEventArgs>(args);
        }

        /// <summary>
        /// The browser is touched only on the main thread, and logout is awaited in between so
        /// navigation starts only after logout finishes.
        /// </summary>
        private async void OnLogoutRequested(object sender, WrappedMessage message)
        {
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.Browser.StopLoading);
            await logoutService.Value.LogoutAsync();
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(FinishAndNavigateAway);
        }

        private void FinishAndNavigateAway()
        {
            // The direct cast throws InvalidCastException if the resolved IParameterExtractor is
            // not a NavigationService.
            this.Finish();
            messenger.Value.Send<FlaggedMessage>(new FlaggedMessage(this, false));
            ((NavigationService)navigation.Value).NavigateTo(ResourceStrings.GetString(28710), false);
        }
    }
}
