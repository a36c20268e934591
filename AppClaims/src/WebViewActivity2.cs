/*
 * Shows a destination inside a full-screen WebView, taken from intent extras on a fresh launch or
 * from the saved-instance bundle when the activity is recreated. After the destination is
 * validated, OnCreate sets up the toolbar, cookies, WebView, pull-to-refresh and system-bar
 * insets, in that order. The destination is loaded as a GET with optional headers, as a POST, or
 * as raw HTML. Two nested clients hold only weak references to the activity and forward page
 * start, finish, error, title and progress into virtual hooks, which raise both strong and weak
 * events. Scroll and close handlers live between OnResume and OnPause, and views are released on
 * destroy or dispose.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Browser.CustomTabs;
using AndroidX.Core.View;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using WeakEvent;
using static AndroidX.AppCompat.Widget.Toolbar;
using AndroidApp = Android.App.Application;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// Because orientation and keyboard changes are listed here, they do not recreate the activity.
    /// Other recreations go through the saved-bundle path in OnCreate. Exported is false, so only
    /// this app can start it.
    /// </summary>
    [Activity(
        Theme = "@style/BravavelTheme.Splash",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden,
        Exported = false)]
    public class WebViewActivity2 : AppCompatActivity, SwipeRefreshLayout.IOnRefreshListener, IOnApplyWindowInsetsListener
    {
        /// <summary>
        /// These keys serve as intent extra names and as saved-bundle keys, so OnCreate reads both
        /// sources with the same names.
        /// </summary>
        public const string DestinationExtra = "webviewactivity.destination";
        public const string ContentTypeExtra = "webviewactivity.contentType";
        public const string TitleExtra = "webviewactivity.title";
        /// <summary>
        /// The value is a JSON object of string keys to string values, parsed by GetHeaders.
        /// </summary>
        public const string HeadersExtra = "webviewactivity.headers";
        /// <summary>
        /// When true, links to a host other than the current page's host open in a Custom Tab
        /// instead of the WebView.
        /// </summary>
        public const string ExternalLinksExtra = "webviewactivity.external.links";

        /// <summary>
        /// Used only by the ConnectionQuality.High branch, which loads Destination as inline HTML.
        /// </summary>
        private const string TextHtmlMimeType = "text/html";
        private const string Utf8Encode = "utf-8";

        /// <summary>
        /// Holds a URL for the Low and Medium content types, and raw HTML markup for High.
        /// </summary>
        protected string Destination;

        private CoordinatorLayout _rootCoordinator;

        private SwipeRefreshLayout _refreshLayout;

        private Toolbar _actionToolbar;

        private TextView _titleLabel;

        private OverScrollableWebView _browser;

        private ProgressBar _loadingProgress;

        private ImageView _placeholderView;

        /// <summary>
        /// Makes a second Dispose call return early instead of running DisposeControls and the base
        /// dispose again.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// When non-empty, this title stays on the label and page titles reported by the WebView
        /// are ignored.
        /// </summary>
        private string _title;

        /// <summary>
        /// Chooses how Destination is loaded in ConfigureContent; the value is cast from an int
        /// extra that defaults to 0.
        /// </summary>
        private ConnectionQuality _contentType;

        private bool _externalLinks;

        /// <summary>
        /// Null when no headers were passed or the JSON could not be parsed; a GET then goes out
        /// without extra headers.
        /// </summary>
        private Dictionary<string, string>? _headers;

        /// <summary>
        /// Both clients are kept in fields so DisposeControls can detach and dispose them.
        /// </summary>
        private PageWebViewClient _webViewClient;

        private PageChromeClient _webChromeClient;

        /// <summary>
        /// Weak sources let subscribers be collected without unsubscribing. Each raise also invokes
        /// the matching strong delegate.
        /// </summary>
        private readonly WeakEventSource<EventArgs> _weakPagedLoadingEventSource = new ();

        private readonly WeakEventSource<EventArgs> _weakPagedLoadedEventSource = new ();

        /// <summary>
        /// Strong delegates backing PageLoaded and PageLoading; they keep their subscribers
        /// reachable for as long as the activity lives.
        /// </summary>
        private EventHandler<EventArgs> _paged;

        private EventHandler<EventArgs> _pagedLoading;

        public WebViewActivity2()
        {
        }

        /// <summary>
        /// Constructor the Android runtime uses when wrapping an existing Java instance.
        /// </summary>
        public WebViewActivity2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        #region Events

        public event EventHandler<EventArgs> PageLoading
        {
            add => _pagedLoading += value;
            remove => _pagedLoading -= value;
        }

        public event EventHandler<EventArgs> PageLoaded
        {
            add => _paged += value;
            remove => _paged -= value;
        }

        /// <summary>
        /// Use these weak variants when the subscriber must not be kept alive by the activity.
        /// </summary>
        public event EventHandler<EventArgs> WeakPageLoading
        {
            add => _weakPagedLoadingEventSource.Subscribe(value);
            remove => _weakPagedLoadingEventSource.Unsubscribe(value);
        }

        public event EventHandler<EventArgs> WeakPageLoaded
        {
            add => _weakPagedLoadedEventSource.Subscribe(value);
            remove => _weakPagedLoadedEventSource.Unsubscribe(value);
        }

        #endregion

        // Helper properties (Fast access of layouts)
        protected CoordinatorLayout RootCoordinator => this._rootCoordinator ??= FindViewById<CoordinatorLayout>(Resource.Id.coordinator_layout);

        /// <summary>
        /// Each property caches its FindViewById result via ??=. After DisposeControls nulls a
        /// field, the next access looks the view up again.
        /// </summary>
        protected Toolbar ActionToolbar => this._actionToolbar ??= FindViewById<Toolbar>(Resource.Id.web_activity_toolbar);

        protected TextView TitleLabel => this._titleLabel ??= FindViewById<TextView>(Resource.Id.text_toolbar_title);

        protected SwipeRefreshLayout RefreshLayout => this._refreshLayout ??= FindViewById<SwipeRefreshLayout>(Resource.Id.swprWebContainer);

        protected OverScrollableWebView Browser => this._browser ??= FindViewById<OverScrollableWebView>(Resource.Id.web_view);

        protected ProgressBar LoadingProgress => this._loadingProgress ??= FindViewById<ProgressBar>(Resource.Id.bar_loading);

        protected ImageView PlaceholderView => this._placeholderView ??= FindViewById<ImageView>(Resource.Id.image_logo_bravavel);

        /// <summary>
        /// Updated from the url passed to every OnPageLoading call.
        /// </summary>
        protected Uri CurrentUrl { get; private set; }

        public override void OnBackPressed()
        {
            // Steps back through WebView history first; the activity only closes when there is no
            // page to go back to.
            if (Browser?.CanGoBack() == true)
            {
                Browser?.GoBack();
                return;
            }

            base.OnBackPressed();
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // This method initializes the Microsoft.Maui.ApplicationModel.Platform.CurrentActivity and 
            // it is required by other components that use this property
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);

            // The content view must be set before any view property is read, because those
            // properties resolve through FindViewById, and ClearBrowsingData below already uses
            // Browser.
            SetContentView(Resource.Layout.activity_web);

            // Fresh launch: browsing data is wiped before the settings are read from the intent.
            // The wipe is skipped on recreation so the restored session is kept.
            if (savedInstanceState == null && Intent != null)
            {
                this.ClearBrowsingData();

                this._contentType = (ConnectionQuality)this.Intent.GetIntExtra(ContentTypeExtra, 0);
                var rawHeaders = this.Intent.GetStringExtra(HeadersExtra);
                this._headers = this.GetHeaders(rawHeaders);
                this._externalLinks = this.Intent.GetBooleanExtra(ExternalLinksExtra, false);
                this.Destination = this.Intent.GetStringExtra(DestinationExtra);
            }
            else if (savedInstanceState != null)
            {
                // Reads back the values written by OnSaveInstanceState under the same keys.
                this._contentType = (ConnectionQuality)savedInstanceState.GetInt(ContentTypeExtra, 0);
                var rawHeaders = savedInstanceState.GetString(HeadersExtra);
                this._headers = this.GetHeaders(rawHeaders);
                this._externalLinks = savedInstanceState.GetBoolean(ExternalLinksExtra, false);
                this.Destination = savedInstanceState.GetString(DestinationExtra);
            }

            // With neither source present, Destination stays null and fails this check. A Low type
            // with "host/path" also fails, because it is not an absolute URI, and the activity
            // closes.
            if (!this.HasValidContentType())
            {
                this.Finish();
                return;
            }

            this.ConfigureToolbar(savedInstanceState);

            this.PrepareCookies();

            // InitWebView loads the destination only when there is no saved state. Otherwise
            // OnRestoreInstanceState restores the page through WebView.RestoreState.
            this.InitWebView(this.Destination, this._contentType, this._headers, savedInstanceState);

            this.ConfigureRefreshLayout();

            this.EnableEdgeToEdge(this.Window);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Handlers are added on resume and removed on pause, so each foreground period has
            // exactly one subscription and a paused activity reacts to neither toolbar clicks nor
            // scrolls.
            if (this.ActionToolbar != null)
            {
                this.ActionToolbar.NavigationClick += this.OnCloseButtonTapped;
            }

            if (this.Browser != null)
            {
                this.Browser.ScrollStateChanged += this.OnSwiped;
            }
        }

        protected override void OnPause()
        {
            if (this.ActionToolbar != null)
            {
                this.ActionToolbar.NavigationClick -= this.OnCloseButtonTapped;
            }

            if (this.Browser != null)
            {
                this.Browser.ScrollStateChanged -= this.OnSwiped;
            }

            base.OnPause();
        }

        /// <summary>
        /// Virtual so a subclass can change what the close icon does; by default it finishes the
        /// activity.
        /// </summary>
        protected virtual void OnCloseButtonTapped(object sender, NavigationClickEventArgs e)
        {
            this.Finish();
        }

        // This event will properly save the WebView state when rotating the screen
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (this.Browser != null)
            {
                this.Browser.SaveState(outState);
            }

            // These keys mirror what OnCreate reads back. When _headers is null the header key is
            // left out, so on restore GetString yields null and GetHeaders returns null.
            outState.PutString(TitleExtra, this._title);
            outState.PutString(DestinationExtra, this.Destination);
            outState.PutInt(ContentTypeExtra, (int)this._contentType);
            outState.PutBoolean(ExternalLinksExtra, this._externalLinks);

            if (this._headers != null)
            {
                outState.PutString(HeadersExtra, JsonConvert.SerializeObject(this._headers));
            }
        }

        /// <summary>
        /// Called after OnCreate on recreation, so the WebView already has its clients and settings
        /// when its history and page are restored here.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);

            if (this.Browser == null)
            {
                return;
            }

            this.Browser.RestoreState(savedInstanceState);
        }

        protected override void OnDestroy()
        {
            // Views are released before the base call. The insets listener is then cleared so the
            // decor view no longer calls back into this destroyed activity.
            this.DisposeControls();
            if (this.Window != null)
            {
                ViewCompat.SetOnApplyWindowInsetsListener(this.Window.DecorView, null);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Occurs when the PageWebViewClient fires its OnPageStarted event
        /// or the PageChromeClient reports progress
        /// </summary>
        /// <param name="url">Url.</param>
        /// <param name="image">Image.</param>
        /// <param name="progress">Progress.</param>
        protected virtual void OnPageLoading(string url, Bitmap image, int progress)
        {
            // Pull-to-refresh is disabled while a page loads. OnSwiped enables it again when the
            // WebView reports the Start scroll phase.
            this.RefreshLayout.Enabled = false;
            this.CurrentUrl = new Uri(url);
            // The same args instance goes to both the strong and the weak subscribers.
            var eventArgs = new ImageEventArgs(url, image, progress);
            this._pagedLoading?.Invoke(this, eventArgs);
            this._weakPagedLoadingEventSource?.Raise(this, eventArgs);
        }

        /// <summary>
        /// Called by the PageWebViewClient to decide whether the url may be loaded
        /// </summary>
        /// <returns><c>true</c> if the url may be loaded, <c>false</c> if cancelled.</returns>
        /// <param name="url">URL.</param>
        protected virtual bool ShouldLoadUrl(string url)
        {
            // The base version allows every url. Returning false makes ShouldOverrideUrlLoading
            // return true, which stops the WebView from loading it.
            return true;
        }

        /// <summary>
        /// Occurs when the PageWebViewClient fires its OnPageFinished event
        /// </summary>
        /// <param name="url">Url.</param>
        /// <param name="title">Title.</param>
        protected virtual void OnPageLoaded(string url, string title)
        {
            // The WebViewClient passes Browser.Title as the title, so this is the WebView's
            // current document title.
            var evt = new ImageEventArgs(url, title);
            this._paged?.Invoke(this, evt);
            this._weakPagedLoadedEventSource?.Raise(this, evt);
        }

        /// <summary>
        /// Occurs when the PageWebViewClient fires its OnReceivedError event
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="error">Error.</param>
        protected virtual void OnError(string url, WebResourceError error)
        {
        }

        /// <summary>
        /// Page titles fill the label only when no title came from the intent or bundle.
        /// </summary>
        protected virtual void OnReceivedTitle(string title)
        {
            if (string.IsNullOrEmpty(this._title) && this.TitleLabel != null)
            {
                this.TitleLabel.Text = title;
            }
        }

        /// <summary>
        /// Returns true only for a fresh start. A subclass may override this to reload the
        /// destination even after a restore.
        /// </summary>
        protected virtual bool CanLoadOnRestoring(Bundle? savedInstanceState)
        {
            // we only load Url from bundle if there is no saved state
            // if there is a saved state, we don't reload the Url from bundle since the  WebVeiw.RestoreState()
            // is taking care of restoring it
            return savedInstanceState == null;
        }

        protected override void Dispose(bool disposing)
        {
            if (this._isDisposed)
            {
                return;
            }

            // DisposeControls may already have run in OnDestroy. Each step there checks for null
            // first, so a second run does not touch released views.
            this.DisposeControls();
            this._isDisposed = true;
            base.Dispose(disposing);
        }

        #region Content Preparation Methods

        /// <summary>
        /// Body for the Medium (POST) content type; empty by default, and subclasses supply real
        /// data.
        /// </summary>
        protected virtual byte[] GetPostRequestBody()
        {
            return new byte[0];
        }

        /// <summary>
        /// Low with headers sends a GET with those headers, Low without headers sends a plain GET,
        /// Medium POSTs GetPostRequestBody, and High renders content as HTML with a null base URL.
        /// Any other value loads nothing.
        /// </summary>
        private void ConfigureContent(string content, ConnectionQuality contentType,
            Dictionary<string, string>? headers)
        {
            switch (contentType)
            {
                case ConnectionQuality.Low when headers != null:
                    this.Browser.LoadUrl(url: content, additionalHttpHeaders: headers);
                    break;
                case ConnectionQuality.Low:
                    this.Browser.LoadUrl(content);
                    break;
                case ConnectionQuality.Medium:
                    var postData = this.GetPostRequestBody();
                    this.Browser.PostUrl(content, postData);
                    break;
                case ConnectionQuality.High:
                    this.Browser.LoadDataWithBaseURL(null, content, TextHtmlMimeType, Utf8Encode, null);
                    break;
            }
        }

        /// <summary>
        /// Implemented explicitly; a pull on the refresh layout reloads the current WebView page.
        /// </summary>
        void SwipeRefreshLayout.IOnRefreshListener.OnRefresh()
        {
            this.Browser.Reload();
        }

        private void OnSwiped(object sender, OverScrollableWebView.ScrollPhase e)
        {
            // Refresh is allowed only while the phase is Start; any other phase, such as scrolling
            // within the content, disables it.
            this.RefreshLayout.Enabled = e == OverScrollableWebView.ScrollPhase.Start;
        }

        private bool HasValidContentType()
        {
            if (this._contentType != ConnectionQuality.High)
            {
                return Uri.TryCreate(this.Destination, UriKind.Absolute, out _);
            }

            return !string.IsNullOrEmpty(this.Destination);
        }

        /// <summary>
        /// Turns a JSON string such as {"Authorization":"x"} into a dictionary. An empty string or
        /// malformed JSON yields null instead of throwing.
        /// </summary>
        private Dictionary<string, string>? GetHeaders(string rawHeaders)
        {
            if (string.IsNullOrEmpty(rawHeaders))
            {
                return null;
            }

            try
            {
                var headers = JsonConvert.DeserializeObject<Dictionary<string, string>>(rawHeaders);
                return headers;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        #endregion

        #region Configuration Methods

        /// <summary>
        /// Each field is disposed and set to null, so this can run from both OnDestroy and Dispose.
        /// Listeners are cleared before disposal so no callback reaches a disposed view.
        /// </summary>
        private void DisposeControls()
        {
            // unsubscribe refresh events
            this._refreshLayout?.SetOnRefreshListener(null);

            this._refreshLayout?.Dispose();
            this._refreshLayout = null;

            // nullify toolbars
            this._actionToolbar?.SetNavigationOnClickListener(null);

            this._actionToolbar?.Dispose();
            this._actionToolbar = null;

            this._titleLabel?.Dispose();
            this._titleLabel = null;

            // Dispose WebViewClient and WebChromeClient instances
            this._browser?.StopLoading();
            this._browser?.SetWebViewClient(null);
            this._browser?.SetWebChromeClient(null);
            this._browser?.Dispose();
            this._browser = null;
            this._webViewClient?.Dispose();
            this._webViewClient = null;
            this._webChromeClient?.Dispose();
            this._webChromeClient = null;

            this._loadingProgress?.Dispose();
            this._loadingProgress = null;

            this._placeholderView?.Dispose();
            this._placeholderView = null;

            this._rootCoordinator?.Dispose();
            this._rootCoordinator = null;
        }

        /// <summary>
        /// Clears the cache, history, remembered SSL decisions and every cookie. It runs only on a
        /// fresh launch, so recreation keeps the session.
        /// </summary>
        private void ClearBrowsingData()
        {
            this.Browser.ClearCache(true);
            this.Browser.ClearHistory();
            this.Browser.ClearSslPreferences();

            var cookieManager = CookieManager.Instance;
            if (cookieManager == null)
            {
                return;
            }

            // The null callback means completion is not observed; Flush then writes the cookie
            // store to disk.
            cookieManager.RemoveAllCookies(null);
            cookieManager.Flush();
        }

        /// <summary>
        /// Turns cookie acceptance off while clearing cache, history and form data, then turns it
        /// back on, so the WebView always ends up accepting cookies.
        /// </summary>
        private void PrepareCookies()
        {
            CookieManager.Instance?.SetAcceptCookie(false);
            this.Browser.ClearCache(true);
            this.Browser.ClearHistory();
            this.Browser.ClearFormData();
            CookieManager.Instance?.SetAcceptCookie(true);
        }

        /// <summary>
        /// Attaches new clients bound to this activity and enables JavaScript and DOM storage.
        /// CacheElseNetwork serves cached copies when present, even if stale.
        /// </summary>
        private void InitWebView(string? url, ConnectionQuality contentType, Dictionary<string, string>? headers,
            Bundle? savedInstanceState)
        {
            this._webViewClient = new PageWebViewClient(this);
            var webView = this.Browser;
            webView.SetWebViewClient(this._webViewClient);

            this._webChromeClient = new PageChromeClient(this);
            webView.SetWebChromeClient(this._webChromeClient);

            webView.Settings.JavaScriptEnabled = true;

            webView.Settings.DomStorageEnabled = true;

            webView.Settings.CacheMode = CacheModes.CacheElseNetwork;

            webView.OverScrollMode = OverScrollMode.IfContentScrolls;

            if (this.CanLoadOnRestoring(savedInstanceState))
            {
                // url is Destination, already checked by HasValidContentType before this point.
                this.ConfigureContent(url, contentType, headers);
            }
        }

        private void ConfigureRefreshLayout()
        {
            this.RefreshLayout.SetOnRefreshListener(this);
        }

        /// <summary>
        /// The title comes from the bundle on recreation and from the intent on a fresh launch. It
        /// starts empty, but either source may yield null when its key is absent.
        /// </summary>
        private void ConfigureToolbar(Bundle? savedInstanceState)
        {
            this.SetSupportActionBar(this.ActionToolbar);

            // try to get the title param from bundle
            this._title = string.Empty;
            if (savedInstanceState != null)
            {
                this._title = savedInstanceState.GetString(TitleExtra);
            }
            else if (this.Intent != null)
            {
                this._title = this.Intent.GetStringExtra(TitleExtra);
            }

            var actionBar = this.SupportActionBar;
            if (actionBar != null)
            {
                actionBar.SetDisplayHomeAsUpEnabled(true);
                actionBar.SetHomeAsUpIndicator(Resource.Mipmap.icon_close);
                // The action bar's own title is blanked so only the custom TitleLabel shows text.
                base.Title = string.Empty;
            }

            this.TitleLabel.Text = this._title;
        }

        /// <summary>
        /// Hidden system bars reappear on a swipe, and this activity becomes the decor view's
        /// insets listener.
        /// </summary>
        private void EnableEdgeToEdge(Window? window)
        {
            WindowCompat.GetInsetsController(window, window.DecorView)!.SystemBarsBehavior =
                WindowInsetsControllerCompat.BehaviorShowBarsBySwipe;
            ViewCompat.SetOnApplyWindowInsetsListener(window.DecorView, this);
        }

        /// <summary>
        /// Shrinks the root layout by the bottom system-bar inset; for example, a 2400 px decor
        /// view with a 48 px bar gives the coordinator a height of 2352. It is skipped while the
        /// view is unmeasured (height 0), and only applies when the parent uses FrameLayout
        /// parameters.
        /// </summary>
        WindowInsetsCompat IOnApplyWindowInsetsListener.OnApplyWindowInsets(View? view, WindowInsetsCompat? insets)
        {
            if (view.Height == 0)
            {
                return insets;
            }

            var bottom = WindowInsetsExtensions.GetSystemBarsBottomInset(insets);
            var layoutParams = this.RootCoordinator.LayoutParameters as Android.Widget.FrameLayout.LayoutParams;
            if (layoutParams != null)
            {
                layoutParams.Height = view.Height - bottom;
            }

            return insets;
        }

        #endregion

        #region PageWebViewClient (internal WebViewClient class) Definition

        /// <summary>
        /// Holds the activity weakly so the WebView does not keep a destroyed activity alive. When
        /// the target is gone, each override falls back to base behaviour.
        /// </summary>
        private class PageWebViewClient : WebViewClient
        {
            private const string AboutBlankUrl = "about:blank";

            private readonly WeakReference<WebViewActivity2> activityReference;

            public PageWebViewClient(WebViewActivity2 activity)
            {
                this.activityReference = new WeakReference<WebViewActivity2>(activity);
            }

            /// <summary>
            /// This runtime constructor leaves activityReference null, which is why every override
            /// checks it before use.
            /// </summary>
            public PageWebViewClient(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public override void OnPageStarted(WebView? view, string? url, Bitmap? favicon)
            {
                if (this.activityReference == null
                    || !this.activityReference.TryGetTarget(out var activity))
                {
                    base.OnPageStarted(view, url, favicon);
                    return;
                }

                base.OnPageStarted(view, url, favicon);
                // Shows the placeholder only when the parsed scheme equals AboutBlankUrl; any
                // other url, or one that cannot be parsed, hides it.
                if (Uri.TryCreate(url, UriKind.Absolute, out var newUri))
                {
                    var urlAboutBlank = newUri.Scheme == AboutBlankUrl;
                    activity.PlaceholderView.Visibility = urlAboutBlank ? ViewStates.Visible : ViewStates.Gone;
                }
                else
                {
                    // Ignore any errors in parsing Url. Default to hiding the placeholder
                    activity.PlaceholderView.Visibility = ViewStates.Gone;
                }

                // Stops the refresh spinner and reports the page as loading at progress 0.
                activity.RefreshLayout.Refreshing = false;
                activity.OnPageLoading(url, favicon, 0);
            }

            public override void OnPageFinished(WebView? view, string url)
            {
                base.OnPageFinished(view, url);
                if (this.activityReference == null
                    || !this.activityReference.TryGetTarget(out var activity))
                {
                    return;
                }

                // The WebView is shown and the progress bar hidden once the page finishes.
                activity.Browser.Visibility = ViewStates.Visible;
                activity.LoadingProgress.Visibility = ViewStates.Gone;
                activity.OnPageLoaded(url, activity.Browser.Title);
            }

            public override void OnReceivedError(WebView? view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                if (this.activityReference == null
                    || !this.activityReference.TryGetTarget(out var activity))
                {
                    return;
                }

                // Passes the WebView's current url, not the url of the failed request.
                activity.OnError(view.Url, error);
            }

            public override void OnReceivedSslError(WebView? view, SslErrorHandler? handler, SslError? error)
            {
                base.OnReceivedSslError(view, handler, error);
                if (this.activityReference == null
                    || !this.activityReference.TryGetTarget(out var activity))
                {
                    return;
                }

                // This is a work around to stop the WebView to not get stucked
                // when we somehow get an SSL error, needs to hide the placeholder manually
                activity.PlaceholderView.Visibility = ViewStates.Gone;
            }

            /// <summary>
            /// A false from ShouldLoadUrl blocks the load. Otherwise the WebView handles the link
            /// itself unless external links are on and both urls are known; a link then leaves the
            /// WebView only when the hosts differ.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView? view, IWebResourceRequest? request)
            {
                if (this.activityReference == null
                    || !this.activityReference.TryGetTarget(out var activity))
                {
                    return base.ShouldOverrideUrlLoading(view, request);
                }

                var newActivity = activity;

                if (!newActivity.ShouldLoadUrl(request.Url?.ToString()))
                {
                    return true;
                }

                // links only leave the web view when external links are allowed
                // and both the current and the requested url are known
                if (view?.Url == AboutBlankUrl
                    || !activity._externalLinks
                    || string.IsNullOrEmpty(view?.Url)
                    || request?.Url == null)
                {
                    return base.ShouldOverrideUrlLoading(view, request);
                }

                // For example, with the current page on host a and the request on host b, the
                // hosts differ, so the link opens in a Custom Tab and returning true stops the
                // WebView from loading it.
                var uri = new Uri(view.Url);
                if (uri.Host == request.Url?.Host)
                {
                    // if the host is the same, we inform the web view to open it normally
                    return base.ShouldOverrideUrlLoading(view, request);
                }

                OpenUri(request.Url);

                return true;
            }

            private static void OpenUri(Android.Net.Uri uri)
            {
                // Launches from the current MAUI activity when one is set, otherwise from the
                // application context.
                CustomTabsIntent customTabsIntent = new CustomTabsIntent.Builder().Build();
                var context = Platform.CurrentActivity ?? AndroidApp.Context;
                customTabsIntent.LaunchUrl(context, uri);
            }
        }

        #endregion

        #region PageChromeClient (internal WebChromeClient class) Definition

        /// <summary>
        /// Forwards title and progress reports to the activity, holding it only through a weak
        /// reference.
        /// </summary>
        private class PageChromeClient : WebChromeClient
        {
            private readonly WeakReference<WebViewActivity2> activityReference;

            public PageChromeClient(WebViewActivity2 activity)
            {
                this.activityReference = new WeakReference<WebViewActivity2>(activity);
            }

            public PageChromeClient(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public override void OnReceivedTitle(WebView view, string title)
            {
                base.OnReceivedTitle(view, title);
                if (this.activityReference == null
                    || !this.activityReference.TryGetTarget(out var activity))
                {
                    return;
                }

                // The activity decides whether this page title replaces the label text.
                activity.OnReceivedTitle(title);
            }

            public override void OnProgressChanged(WebView view, int progress)
            {
                base.OnProgressChanged(view, progress);
                if (this.activityReference == null
                    || !this.activityReference.TryGetTarget(out var activity))
                {
                    return;
                }

                // The bar is made visible on each report and hidden again in OnPageFinished. At 99
                // or more its value is reset to 0, so a report of 100 leaves an empty bar.
                var barLoading = activity.LoadingProgress;
                barLoading.Visibility = ViewStates.Visible;
                barLoading.Progress = progress;

                // Completed
                if (barLoading.Progress >= 99)
                {
                    barLoading.Progress = 0;
                }

                if (view?.Url != null)
                {
                    // Each progress report also calls OnPageLoading, which disables refresh and
                    // raises the loading events again with the current progress.
                    activity.OnPageLoading(view.Url, view.Favicon, progress);
                }
            }
        }

        #endregion
    }
}
