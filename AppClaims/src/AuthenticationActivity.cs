/*
 * A base activity that builds a web-view sign-in screen in code and loads the URL passed in its
 * intent extra. A WebChromeClient forwards each page's load progress and title to virtual hooks,
 * and the close button calls an abstract handler, so a subclass supplies all behaviour on
 * navigation, titles and closing.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace App.Claims
{
    /// <summary>
    /// Shows a sign-in page in a web view with a close button and the page's host as title; the
    /// subclass decides what a loading URL means.
    /// </summary>
    public abstract class AuthenticationActivity : AppCompatActivity
    {
        public const string LaunchModeIntentParameterName = "launchMode";
        public const string LoginUrlIntentParameterName = "loginUrl";
        public const string ShowTabbedBrowserSourceMenuItemIntentParameterName = "showTabbedBrowserSource";
        /// <summary>
        /// Reads as ?error= followed by NativeBrowser.CancelledValue; a const may refer to
        /// CancelledParameter even though it is declared below.
        /// </summary>
        public const string TimeoutCallbackQuery = "?" + CancelledParameter + "=" + NativeBrowser.CancelledValue;
        protected const string CancelledParameter = "error";
        protected const string AppScheme = OidcLoginService.AuthSegment;
        protected const string AuthHost = CoreConstants.Base.DeepLinkingCallback;

        protected WebView wvAuthenticationWebView;
        protected TextView tvNavigationTitle;

        protected AuthenticationActivity()
        {
        }

        /// <summary>
        /// The Android runtime uses this constructor when it wraps an existing Java instance of the
        /// activity.
        /// </summary>
        protected AuthenticationActivity(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Null when the web view does not exist yet, or when its URL is missing or not absolute.
        /// </summary>
        protected Uri CurrentUri => Uri.TryCreate(this.wvAuthenticationWebView?.Url, UriKind.Absolute, out var uri) ? uri : null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var toolbar = new AndroidX.AppCompat.Widget.Toolbar(this);
            toolbar.SetNavigationIcon(Resource.Drawable.ic_close);
            toolbar.NavigationClick += this.OnCloseButtonTapped;
            this.tvNavigationTitle = new TextView(this);
            this.wvAuthenticationWebView = new WebView(this);
            // JavaScript is off by default in an Android WebView, so pages that need scripts would
            // not run without this.
            this.wvAuthenticationWebView.Settings.JavaScriptEnabled = true;
            this.wvAuthenticationWebView.SetWebChromeClient(new ChromeClient(this));

            var layout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            layout.AddView(toolbar);
            layout.AddView(this.tvNavigationTitle);
            layout.AddView(this.wvAuthenticationWebView);
            this.SetContentView(layout);

            var loginUrl = this.Intent?.GetStringExtra(LoginUrlIntentParameterName);
            // A missing or empty extra leaves the web view blank.
            if (!string.IsNullOrEmpty(loginUrl))
            {
                this.wvAuthenticationWebView.LoadUrl(loginUrl);
            }
        }

        protected virtual void OnPageLoading(string url, Bitmap favicon, int progress)
        {
        }

        protected virtual void OnReceivedTitle(string title)
        {
        }

        protected abstract void OnCloseButtonTapped(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e);

        private sealed class ChromeClient : WebChromeClient
        {
            private readonly AuthenticationActivity owner;

            public ChromeClient(AuthenticationActivity owner) => this.owner = owner;

            /// <summary>
            /// Progress runs from 0 to 100, and this path always passes a null favicon.
            /// </summary>
            public override void OnProgressChanged(WebView view, int newProgress) => this.owner.OnPageLoading(view.Url, null, newProgress);

            public override void OnReceivedTitle(WebView view, string title) => this.owner.OnReceivedTitle(title);
        }
    }
}
