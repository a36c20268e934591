/*
 * Hosts a secured web page for a consent flow: the session id and token from the launching intent
 * are posted as a form body, and page loads are watched until one reaches the return URL. The
 * three values are read from the intent on a fresh start or from the saved bundle after
 * recreation, and are written back on save. Every exit (back, close button, or reaching the return
 * URL) goes through NavigateBackToParent. That method stops loading, finishes the activity and
 * publishes an ActivityResult through a messenger resolved lazily from the container.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.Widget;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    [Activity(
        Theme = "@style/BravavelTheme.Splash",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize,
        Exported = false)]
    public class ConsentWebViewActivity : WebViewActivity
    {
        public const string SessionIdKey = "ConsentWebViewActivity.sessionId";
        public const string TokenKey = "ConsentWebViewActivity.token";
        public const string ReturnUrlKey = "ConsentWebViewActivity.returnurl";

        private readonly Lazy<IMessenger> messenger;
        private string sessionId;
        private string token;
        private Uri returnUrl;

        public ConsentWebViewActivity()
        {
            // Resolution waits until the first Send, so constructing the activity never touches
            // the container.
            this.messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        }

        public ConsentWebViewActivity(IntPtr new_handle, JniHandleOwnership must_own_new_instance)
            : base(new_handle, must_own_new_instance)
        {
            this.messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // A null bundle means a fresh launch, so the values come from the intent; otherwise
            // they come from the saved state.
            if (savedInstanceState == null)
            {
                if (this.Intent != null)
                {
                    this.sessionId = this.Intent.GetStringExtra(SessionIdKey);
                    this.token = this.Intent.GetStringExtra(TokenKey);

                    string returnUrl = this.Intent.GetStringExtra(ReturnUrlKey);

                    // On a fresh launch the return URL is required, and a missing or empty value
                    // throws, because the flow could otherwise only end by back or close.
                    if (string.IsNullOrEmpty(returnUrl))
                    {
                        throw new ArgumentNullException(ReturnUrlKey);
                    }

                    this.returnUrl = new Uri(returnUrl);
                }
            }
            else
            {
                this.sessionId = savedInstanceState.GetString(SessionIdKey);
                this.token = savedInstanceState.GetString(TokenKey);

                string url = savedInstanceState.GetString(ReturnUrlKey);

                // When restoring, an absent URL leaves returnUrl null, and IsReturnUrl then
                // matches no page.
                if (!string.IsNullOrEmpty(url))
                {
                    this.returnUrl = new Uri(url);
                }
            }

            var window = this.Window;
            // The Secure flag keeps the page content out of screenshots and the recent-apps
            // preview.
            window?.AddFlags(WindowManagerFlags.Secure);

            base.OnCreate(savedInstanceState);
        }

        public override void OnBackPressed()
        {
            this.NavigateBackToParent(Result.Canceled);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutString(SessionIdKey, this.sessionId);
            outState.PutString(TokenKey, this.token);
            // AbsoluteUri is stored so that OnCreate can rebuild the Uri from the string on
            // restore.
            outState.PutString(ReturnUrlKey, this.returnUrl?.AbsoluteUri);
        }

        protected override bool CanLoadOnRestoring(Bundle savedInstanceState)
        {
            return true;
        }

        protected override void OnCloseButtonTapped(object sender, Toolbar.NavigationClickEventArgs e)
        {
            // The close path also reports the web view's current URL, so the receiver learns where
            // the user stopped.
            this.NavigateBackToParent(Result.Canceled, this.MyBravavelWebView.Url);
        }

        protected override void OnPageLoading(string url, Bitmap favicon, int progress)
        {
            // The return URL is checked before the base handling, so that page ends the flow and
            // is not processed further.
            if (this.IsReturnUrl(url))
            {
                this.NavigateBackToParent(Result.Ok);
                return;
            }

            base.OnPageLoading(url, favicon, progress);
        }

        protected override void OnPageLoaded(string url, string title)
        {
            base.OnPageLoaded(url, title);
        }

        protected override void OnError(string url, WebResourceError error)
        {
            base.OnError(url, error);
        }

        protected override byte[] GetPostRequestBody()
        {
            // Null values become empty and each value is escaped; for example, session "a b" with
            // a null token gives customerAddressLookupSessionBoundContextId=a%20b&token=.
            return System.Text.Encoding.UTF8.GetBytes($"customerAddressLookupSessionBoundContextId={Uri.EscapeDataString(this.sessionId ?? string.Empty)}&token={Uri.EscapeDataString(this.token ?? string.Empty)}");
        }

        // Helper method to determine whether the given URL
        // should be used to navigate back to the calling activity.
        private bool IsReturnUrl(string url)
        {
            // Relative or malformed URLs never count as the return URL.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return false;
            }

            if (this.returnUrl != null)
            {
                if (uri.Scheme == this.returnUrl.Scheme)
                {
                    if (uri.Host == this.returnUrl.Host)
                    {
                        return uri.AbsolutePath == this.returnUrl.AbsolutePath;
                    }
                }
            }

            return false;
        }

        // Helper method for navigating back to the calling activity.
        private void NavigateBackToParent(Result result, string returnUrl = null)
        {
            // This guard makes repeated triggers, such as a page load after a back press, send
            // only one result message.
            if (this.IsFinishing)
            {
                return;
            }

            this.MyBravavelWebView.StopLoading();

            this.Finish();

            // With a null or empty URL the single-argument result is sent, so the back path
            // carries no URL.
            var message = string.IsNullOrEmpty(returnUrl)
                              ? new ActivityResult(result)
                              : new ActivityResult(result, returnUrl);

            this.messenger.Value.Send(message);
        }
    }
}
