/*
 * Hosts a single WebView screen that loads one destination taken from the launching Intent or from
 * saved state, as a GET with optional headers, a POST, or inline HTML, chosen by an ErrorSeverity
 * value. OnCreate reads those values, finishes the activity when the destination can't be loaded,
 * then sets up the toolbar, clears WebView data, attaches the nested WebPageClient and
 * ProgressChromeClient and starts the load. Those clients hold the activity weakly and report back
 * through OnPageLoading, OnPageLoaded, OnError and OnReceivedTitle, which raise the public strong
 * and weak events. Pull-to-refresh works only while the page sits at its start edge, and
 * ClearAndRecycle releases cached views and clients on destroy or dispose.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.Graphics;
using Android.Net.Http;
using Android.Views;
using Android.Webkit;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.View;
using Newtonsoft.Json;
using CustomTabsIntent = AndroidX.Browser.CustomTabs.CustomTabsIntent;
using Android.Widget;
using OverScrollMode = Android.Views.OverScrollMode;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using AndroidX.AppCompat.App;
using Microsoft.Maui.ApplicationModel;
using Application = Android.App.Application;
using WeakEvent;

namespace App.Claims
{
    /// <summary>
    /// Portrait-only and not exported; orientation and keyboard-hidden changes are declared as
    /// handled, so those changes don't recreate the activity, and AdjustResize lets the layout
    /// shrink for the soft keyboard.
    /// </summary>
    [Android.App.Activity(Theme = "@style/BravavelTheme.Splash", Exported = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class WebViewActivity : AppCompatActivity, SwipeRefreshLayout.IOnRefreshListener, IOnApplyWindowInsetsListener
    {
        /// <summary>
        /// These keys name Intent extras when the activity starts and the same entries in the
        /// saved-state Bundle, so both sources are read with one set of names.
        /// </summary>
        public const string DestinationExtraKey = "webviewactivity.destination";

        /// <summary>
        /// Stored as the int value of ErrorSeverity; a missing entry reads as 0.
        /// </summary>
        public const string ContentTypeExtraKey = "webviewactivity.contentType";

        public const string TitleExtraKey = "webviewactivity.title";

        /// <summary>
        /// Holds a JSON object of header names to values, such as {"X-Key":"v"}, which
        /// DeserializeHeaders turns back into a dictionary.
        /// </summary>
        public const string HeadersExtraKey = "webviewactivity.headers";

        /// <summary>
        /// When true, WebPageClient sends links to other hosts to a Custom Tab instead of loading
        /// them in place.
        /// </summary>
        public const string ExternalLinksExtraKey = "webviewactivity.external.links";

        private const string HtmlContentType = "text/html";

        private const string DefaultEncoding = "utf-8";

        protected string destination;
        /// <summary>
        /// Each view property looks its view up once after SetContentView and caches it in the
        /// field below; after ClearAndRecycle nulls the field, the next access looks it up again.
        /// </summary>
        protected CoordinatorLayout CoordinatorLayout => this.coordinatorLayout ??= this.FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout);
        protected Toolbar Toolbar => this.toolbar ??= this.FindViewById<Toolbar>(Resource.Id.toolbar);
        protected TextView ToolbarTitle => this.toolbarTitle ??= this.FindViewById<TextView>(Resource.Id.toolbar_title);
        protected SwipeRefreshLayout SwipeRefresh => this.swipeRefresh ??= this.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh);
        protected ScrollEdgeWebView WebView => this.webView ??= this.FindViewById<ScrollEdgeWebView>(Resource.Id.webview);

        /// <summary>
        /// Both aliases return the same WebView instance as WebView.
        /// </summary>
        protected ScrollEdgeWebView HybridWebView => this.WebView;

        protected ScrollEdgeWebView MyBravavelWebView => this.WebView;
        protected ProgressBar ProgressBar => this.progressBar ??= this.FindViewById<ProgressBar>(Resource.Id.progressBar);
        protected ImageView LoadingImageView => this.loadingImageView ??= this.FindViewById<ImageView>(Resource.Id.loadingImageView);
        /// <summary>
        /// Updated on every OnPageLoading call, so it tracks the page most recently reported as
        /// loading.
        /// </summary>
        protected Uri Url { get; private set; }

        private CoordinatorLayout coordinatorLayout;

        private Toolbar toolbar;

        private TextView toolbarTitle;

        private SwipeRefreshLayout swipeRefresh;

        private ScrollEdgeWebView webView;

        private ProgressBar progressBar;

        private ImageView loadingImageView;

        /// <summary>
        /// Set by Dispose so that a second Dispose call returns at once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Title from the Intent or saved state; when null or empty, OnReceivedTitle shows the
        /// page's own title instead.
        /// </summary>
        private string title;

        /// <summary>
        /// Selects how LoadUrl loads destination and how CanLoad validates it.
        /// </summary>
        private ErrorSeverity contentType;

        private Dictionary<string, string> headersDictionary;

        private WebPageClient webClient;

        private ProgressChromeClient chromeClient;

        /// <summary>
        /// Weak event sources hold their handlers weakly, so subscribers to the Weak events can be
        /// collected without unsubscribing.
        /// </summary>
        private readonly WeakEventSource<EventArgs> pageLoadingSource = new WeakEventSource<EventArgs>();

        private readonly WeakEventSource<EventArgs> pageLoadedSource = new WeakEventSource<EventArgs>();

        private bool allowExternalLinks;

        public WebViewActivity()
        {
        }

        public WebViewActivity(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public event EventHandler<EventArgs> PageLoading;

        public event EventHandler<EventArgs> PageLoaded;

        /// <summary>
        /// Same notification as PageLoading, but the subscription doesn't keep the subscriber
        /// alive.
        /// </summary>
        public event EventHandler<EventArgs> PageLoadingWeak
        {
            add
            {
                this.pageLoadingSource.Subscribe(value);
            }
            remove
            {
                this.pageLoadingSource.Unsubscribe(value);
            }
        }

        public event EventHandler<EventArgs> PageLoadedWeak
        {
            add
            {
                this.pageLoadedSource.Subscribe(value);
            }
            remove
            {
                this.pageLoadedSource.Unsubscribe(value);
            }
        }

        /// <summary>
        /// Back walks the WebView's own history first and only leaves the activity once no earlier
        /// page remains.
        /// </summary>
        public override void OnBackPressed()
        {
            if (this.WebView?.CanGoBack() == true)
            {
                this.WebView?.GoBack();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Declared here so the local function below can assign it from either the Intent or
            // the saved state.
            string serializedHeaders = default;
            base.OnCreate(savedInstanceState);
            global::Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
            // The layout must be set before InitializeUrlAndHeader, because ClearShortLivedData
            // reaches the WebView through FindViewById.
            this.SetContentView(Resource.Layout.activity_webview);

            InitializeUrlAndHeader();

            // A destination that fails CanLoad ends the activity before any view is configured.
            if (!this.CanLoad())
            {
                this.Finish();
            }
            else
            {
                this.InitializeNavigationBar(savedInstanceState);
                this.ClearLongLivedData();
                // On a restore, CanLoadOnRestoring blocks the load here and
                // OnRestoreInstanceState, which runs after OnCreate, restores the WebView's saved
                // pages instead.
                this.ConfigureWebView(this.destination, this.contentType, this.headersDictionary, savedInstanceState);
                this.ConfigureRefresh();
                this.SetupTransparentSystemBars(this.Window);
            }

            // Reads destination, content type, headers and the external-links flag from the Intent
            // on a fresh start, or from the saved Bundle on recreation; cookies, cache and history
            // are wiped only on a fresh start.
            void InitializeUrlAndHeader()
            {
                if (savedInstanceState == null)
                {
                    if (this.Intent != null!)
                    {
                        this.ClearShortLivedData();
                        this.destination = this.Intent.GetStringExtra(DestinationExtraKey);
                        this.contentType = (ErrorSeverity)this.Intent.GetIntExtra(ContentTypeExtraKey, 0);
                        serializedHeaders = this.Intent.GetStringExtra(HeadersExtraKey);
                        this.headersDictionary = DeserializeHeaders(serializedHeaders);
                        this.allowExternalLinks = this.Intent.GetBooleanExtra(ExternalLinksExtraKey, false);
                    }
                }
                else
                {
                    this.destination = savedInstanceState.GetString(DestinationExtraKey);
                    this.allowExternalLinks = savedInstanceState.GetBoolean(ExternalLinksExtraKey, false);
                    this.contentType = (ErrorSeverity)savedInstanceState.GetInt(ContentTypeExtraKey, 0);
                    serializedHeaders = savedInstanceState.GetString(HeadersExtraKey);
                    this.headersDictionary = DeserializeHeaders(serializedHeaders);
                }
            }
        }

        /// <summary>
        /// Handlers are added on resume and removed on pause, so each pair stays balanced and no
        /// handler is attached twice.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (this.Toolbar != null)
            {
                this.Toolbar.NavigationClick += this.OnCloseButtonTapped;
            }

            if (this.WebView != null)
            {
                this.WebView.ScrollEdgeReached += this.OnScrollEdgeReached;
            }
        }

        protected override void OnPause()
        {
            if (this.Toolbar != null)
            {
                this.Toolbar.NavigationClick -= this.OnCloseButtonTapped;
            }

            if (this.WebView != null)
            {
                this.WebView.ScrollEdgeReached -= this.OnScrollEdgeReached;
            }

            base.OnPause();
        }

        protected virtual void OnCloseButtonTapped(object sender, Toolbar.NavigationClickEventArgs e)
        {
            this.Finish();
        }

        /// <summary>
        /// Saves the WebView's own state plus every value InitializeUrlAndHeader and
        /// InitializeNavigationBar read back; headers are written as JSON only when present.
        /// </summary>
        protected override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            this.WebView?.SaveState(outState);

            outState.PutString(TitleExtraKey, this.title);
            outState.PutString(DestinationExtraKey, this.destination);
            outState.PutInt(ContentTypeExtraKey, (int)this.contentType);
            outState.PutBoolean(ExternalLinksExtraKey, this.allowExternalLinks);
            if (this.headersDictionary != null)
            {
                outState.PutString(HeadersExtraKey, Newtonsoft.Json.JsonConvert.SerializeObject(this.headersDictionary));
            }
        }

        protected override void OnRestoreInstanceState(Android.OS.Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            if (this.WebView == null)
            {
                return;
            }
            this.WebView.RestoreState(savedInstanceState);
        }

        /// <summary>
        /// Releases views and clients, then detaches the insets listener set in
        /// SetupTransparentSystemBars before the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            this.ClearAndRecycle();
            if (this.Window != null!)
            {
                ViewCompat.SetOnApplyWindowInsetsListener(this.Window.DecorView, null);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Called both when a page starts (progress 0) and on every progress update, so
        /// pull-to-refresh is switched off again on each call until the page is scrolled back to
        /// its start edge.
        /// </summary>
        protected virtual void OnPageLoading(string url, Bitmap favicon, int progress)
        {
            this.SwipeRefresh.Enabled = false;
            this.Url = new Uri(url);
            ImageEventArgs e = new ImageEventArgs(url, favicon, progress);

            this.PageLoading?.Invoke(this, e);
            // Both events receive the same ImageEventArgs instance.
            this.pageLoadingSource?.Raise(this, e);
        }

        protected virtual void OnPageLoaded(string url, string title)
        {
            ImageEventArgs e = new ImageEventArgs(url, title);

            this.PageLoaded?.Invoke(this, e);
            this.pageLoadedSource?.Raise(this, e);
        }

        protected virtual void OnError(string url, WebResourceError error)
        {
        }

        /// <summary>
        /// Only fills the toolbar when no title was supplied; for example a null title extra lets
        /// the page title appear, while a supplied one is never replaced.
        /// </summary>
        protected virtual void OnReceivedTitle(string title)
        {
            if (string.IsNullOrEmpty(this.title))
            {
                if (this.ToolbarTitle != null)
                {
                    this.ToolbarTitle.Text = title;
                }
            }
        }

        /// <summary>
        /// Returns true only for a fresh start, so a recreated activity doesn't reload its
        /// destination over the restored WebView state.
        /// </summary>
        protected virtual bool CanLoadOnRestoring(Android.OS.Bundle savedInstanceState)
        {
            return savedInstanceState == null;
        }

        /// <summary>
        /// ClearAndRecycle nulls each field it releases, so running it here after OnDestroy already
        /// did is harmless.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            this.ClearAndRecycle();
            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Body used for the POST load; the default sends an empty body.
        /// </summary>
        protected virtual byte[] GetPostRequestBody()
        {
            return new byte[0];
        }

        /// <summary>
        /// Low loads with a GET, adding headers when any were parsed; Medium posts
        /// GetPostRequestBody to the URL; High treats url as HTML markup and loads it with no base
        /// URL and no history URL. Any other value loads nothing.
        /// </summary>
        private void LoadUrl(string url, ErrorSeverity contentType, Dictionary<string, string> headers)
        {
            switch (contentType)
            {
                case ErrorSeverity.Low:
                    {
                        if (headers != null)
                        {
                            this.WebView.LoadUrl(url, headers);
                        }
                        else
                        {
                            this.WebView.LoadUrl(url);
                        }

                        break;
                    }
                case ErrorSeverity.Medium:
                    {
                        var body = this.GetPostRequestBody();
                        this.WebView.PostUrl(url, body);
                        break;
                    }
                case ErrorSeverity.High:
                    {
                        this.WebView.LoadDataWithBaseURL(null, url, HtmlContentType, DefaultEncoding, null);
                        break;
                    }
            }
        }

        /// <summary>
        /// Pull-to-refresh reloads the current page; OnPageStarted later clears the refreshing
        /// indicator.
        /// </summary>
        void SwipeRefreshLayout.IOnRefreshListener.OnRefresh()
        {
            this.WebView.Reload();
        }

        /// <summary>
        /// Clears cache including disk files, back history, SSL choices and every cookie, then
        /// flushes the cookie store so the removal is persisted.
        /// </summary>
        private void ClearShortLivedData()
        {
            const bool shouldIncludeDiskFiles = true;
            this.WebView.ClearCache(shouldIncludeDiskFiles);
            this.WebView.ClearHistory();
            this.WebView.ClearSslPreferences();
            var cookieManager = CookieManager.Instance;
            if (cookieManager != null)
            {
                cookieManager.RemoveAllCookies(null);
                cookieManager.Flush();
            }
        }

        /// <summary>
        /// Refresh is enabled only when the start edge is reached; reaching any other edge disables
        /// it, so the pull gesture doesn't trigger mid-page.
        /// </summary>
        private void OnScrollEdgeReached(object sender, ScrollEdgeWebView.ScrollEdge e)
        {
            this.SwipeRefresh.Enabled = e == ScrollEdgeWebView.ScrollEdge.Start;
        }

        /// <summary>
        /// High content is inline HTML, so it only needs to be non-empty; every other type needs an
        /// absolute URI, so a relative path such as /claims fails and the activity finishes.
        /// </summary>
        private bool CanLoad()
        {
            if (this.contentType == ErrorSeverity.High)
            {
                return !string.IsNullOrEmpty(this.destination);
            }

            return Uri.TryCreate(this.destination, UriKind.Absolute, out _);
        }

        /// <summary>
        /// Empty input or malformed JSON both yield null, which LoadUrl treats as "no headers".
        /// </summary>
        private Dictionary<string, string> DeserializeHeaders(string serializedHeaders)
        {
            if (string.IsNullOrEmpty(serializedHeaders))
            {
                return null;
            }

            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(serializedHeaders);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Detaches listeners and clients before disposing each object, then nulls every field so
        /// repeated calls and the lazy view properties start from a clean state.
        /// </summary>
        private void ClearAndRecycle()
        {
            this.swipeRefresh?.SetOnRefreshListener(null);
            this.swipeRefresh?.Dispose();
            this.swipeRefresh = null;

            this.toolbar?.SetNavigationOnClickListener(null);
            this.toolbar?.Dispose();
            this.toolbar = null;

            this.toolbarTitle?.Dispose();
            this.toolbarTitle = null;

            // Loading is stopped and both clients unset before the WebView wrapper is disposed, so
            // the WebView stops calling into them.
            this.webView?.StopLoading();
            this.webView?.SetWebViewClient(null);
            this.webView?.SetWebChromeClient(null);
            this.webView?.Dispose();
            this.webView = null;

            this.webClient?.Dispose();
            this.webClient = null;
            this.chromeClient?.Dispose();
            this.chromeClient = null;

            this.progressBar?.Dispose();
            this.progressBar = null;

            this.loadingImageView?.Dispose();
            this.loadingImageView = null;

            this.coordinatorLayout?.Dispose();
            this.coordinatorLayout = null;
        }

        /// <summary>
        /// Cookie acceptance is turned off while cache, history and form data are cleared, then
        /// turned back on; this runs on every successful OnCreate, including restores.
        /// </summary>
        private void ClearLongLivedData()
        {
            CookieManager.Instance?.SetAcceptCookie(false);

            this.WebView.ClearCache(true);
            this.WebView.ClearHistory();
            this.WebView.ClearFormData();

            CookieManager.Instance?.SetAcceptCookie(true);
        }

        /// <summary>
        /// Installs the toolbar as the action bar with a back indicator, blanks the activity's own
        /// title and shows the stored title in the custom title view instead.
        /// </summary>
        private void InitializeNavigationBar(Android.OS.Bundle savedInstanceState)
        {
            this.SetSupportActionBar(this.Toolbar);
            this.title = string.Empty;
            if (savedInstanceState != null)
            {
                this.title = savedInstanceState.GetString(TitleExtraKey);
            }
            else
            {
                if (this.Intent != null!)
                    this.title = this.Intent.GetStringExtra(TitleExtraKey);
            }

            if (this.SupportActionBar != null!)
            {
                this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back);
                this.Title = string.Empty;
            }

            this.ToolbarTitle.Text = this.title;
        }

        /// <summary>
        /// Clients are attached and JavaScript, DOM storage and cache-first loading are set before
        /// any load so the first page already uses them.
        /// </summary>
        private void ConfigureWebView(string url, ErrorSeverity contentType, Dictionary<string, string> headers, Android.OS.Bundle savedInstanceState)
        {
            this.webClient = new WebPageClient(this);
            this.WebView.SetWebViewClient(this.webClient);
            this.chromeClient = new ProgressChromeClient(this);
            this.WebView.SetWebChromeClient(this.chromeClient);
            this.WebView.Settings.JavaScriptEnabled = true;
            this.WebView.Settings.DomStorageEnabled = true;
            this.WebView.Settings.CacheMode = CacheModes.CacheElseNetwork;
            this.WebView.OverScrollMode = OverScrollMode.IfContentScrolls;

            if (this.CanLoadOnRestoring(savedInstanceState))
            {
                LoadUrl(url, contentType, headers);
            }
        }

        private void ConfigureRefresh()
        {
            this.SwipeRefresh.SetOnRefreshListener(this);
        }

        /// <summary>
        /// System bars hidden by the app come back with a swipe, and this activity receives window
        /// insets for the decor view.
        /// </summary>
        private void SetupTransparentSystemBars(Window? window)
        {
            WindowCompat.GetInsetsController(window, window.DecorView).SystemBarsBehavior =
                WindowInsetsControllerCompat.BehaviorShowBarsBySwipe;
            ViewCompat.SetOnApplyWindowInsetsListener(window.DecorView, this);
        }

        /// <summary>
        /// Before layout the view height is 0 and insets pass through untouched; afterwards the
        /// coordinator layout is sized to the view height minus the bottom system-bar inset, for
        /// example 2400 minus 48 gives 2352.
        /// </summary>
        WindowInsetsCompat IOnApplyWindowInsetsListener.OnApplyWindowInsets(Android.Views.View? v, WindowInsetsCompat? insets)
        {
            if (v!.Height == 0)
            {
                return insets;
            }

            int shortHeight = WindowInsetsExtensions.GetSystemBarsBottomInset(insets);
            var mainParams = this.CoordinatorLayout.LayoutParameters as FrameLayout.LayoutParams;
            if (mainParams != null!)
            {
                mainParams.Height = v.Height - shortHeight;
            }

            return insets;
        }

        /// <summary>
        /// Holds the activity weakly so the WebView's client doesn't keep a finished activity
        /// alive; callbacks return early once it is gone.
        /// </summary>
        private class WebPageClient : WebViewClient
        {
            private const string AboutBlank = "about:blank";

            private readonly WeakReference<WebViewActivity> activityReference;

            public WebPageClient(WebViewActivity activity)
            {
                activityReference = new WeakReference<WebViewActivity>(activity);
            }

            public WebPageClient(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            /// <summary>
            /// The loading image shows only for file-scheme pages; an unparsable URL hides it. Any
            /// refresh spinner is stopped and the activity is told loading began at progress 0.
            /// </summary>
            public override void OnPageStarted(Android.Webkit.WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                if (!this.activityReference.TryGetTarget(out WebViewActivity target))
                {
                    return;
                }

                if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                {
                    var isFileUri = uri.Scheme == "file";
                    target.LoadingImageView.Visibility = isFileUri ? ViewStates.Visible : ViewStates.Gone;
                }
                else
                {
                    target.LoadingImageView.Visibility = ViewStates.Gone;
                }

                target.SwipeRefresh.Refreshing = false;

                target.OnPageLoading(url, favicon, 0);
            }

            /// <summary>
            /// Shows the WebView, hides the progress bar and reports the page with the WebView's
            /// current title.
            /// </summary>
            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
                if (this.activityReference?.TryGetTarget(out WebViewActivity target) != true)
                {
                    return;
                }

                target.WebView.Visibility = ViewStates.Visible;
                target.ProgressBar.Visibility = ViewStates.Gone;
                target.OnPageLoaded(url, target.WebView.Title);
            }

            public override void OnReceivedError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                if (this.activityReference?.TryGetTarget(out WebViewActivity target) != true)
                {
                    return;
                }

                target.OnError(view.Url, error);
            }

            /// <summary>
            /// Base handling is kept; the only addition is hiding the loading image.
            /// </summary>
            public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, SslError error)
            {
                base.OnReceivedSslError(view, handler, error);
                if (this.activityReference?.TryGetTarget(out WebViewActivity target) != true)
                {
                    return;
                }

                target.LoadingImageView.Visibility = ViewStates.Gone;
            }

            /// <summary>
            /// Falls back to default handling when the current page is about:blank, the activity is
            /// gone, external links are off, the current URL is empty or the request has no URL.
            /// Otherwise the host of the current page is compared with the requested host: a link
            /// from host a to host b opens in a Custom Tab and returns true so the WebView stays
            /// put, while the same host loads in place.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
            {
                if (view.Url == AboutBlank ||
                    !(this.activityReference.TryGetTarget(out WebViewActivity target)
                    && target.allowExternalLinks
                    && !string.IsNullOrEmpty(view.Url)
                    && request.Url != null))
                {
                    return base.ShouldOverrideUrlLoading(view, request);
                }

                Uri uri = new Uri(view.Url);
                var host = uri.Host;
                var requestUriHost = request.Url?.Host;
                var shouldOverride = host != requestUriHost;
                if (!shouldOverride)
                {
                    return base.ShouldOverrideUrlLoading(view, request);
                }

                LaunchUri(request.Url);
                return true;
            }

            /// <summary>
            /// Launches from the current MAUI activity when one is known, else from the application
            /// context.
            /// </summary>
            private static void LaunchUri(Android.Net.Uri url)
            {
                CustomTabsIntent customTabsIntent = new CustomTabsIntent.Builder().Build();
                customTabsIntent.LaunchUrl(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? Application.Context, url);
            }
        }

        /// <summary>
        /// Forwards title and progress to the activity, holding it weakly like WebPageClient.
        /// </summary>
        private class ProgressChromeClient : WebChromeClient
        {
            private readonly WeakReference<WebViewActivity> activityReference;

            public ProgressChromeClient(WebViewActivity activity)
            {
                this.activityReference = new WeakReference<WebViewActivity>(activity);
            }

            /// <summary>
            /// This constructor leaves activityReference null, so the null-conditional checks make
            /// each callback return early.
            /// </summary>
            public ProgressChromeClient(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public override void OnReceivedTitle(Android.Webkit.WebView view, string title)
            {
                base.OnReceivedTitle(view, title);
                if (this.activityReference?.TryGetTarget(out WebViewActivity target) != true)
                {
                    return;
                }

                target.OnReceivedTitle(title);
            }

            /// <summary>
            /// Progress at or above 99 is set back to 0, so a finished load of 100 leaves an empty
            /// bar; each update with a known URL is also reported as page loading.
            /// </summary>
            public override void OnProgressChanged(Android.Webkit.WebView view, int newProgress)
            {
                base.OnProgressChanged(view, newProgress);
                if (this.activityReference?.TryGetTarget(out WebViewActivity target) != true)
                {
                    return;
                }

                ProgressBar progressBar = target.ProgressBar;
                progressBar.Visibility = ViewStates.Visible;
                progressBar.Progress = newProgress;
                if (progressBar.Progress >= 99)
                {
                    progressBar.Progress = 0;
                }

                if (view?.Url != null)
                {
                    target.OnPageLoading(view.Url, view.Favicon, newProgress);
                }
            }
        }
    }
}
