/*
 * Hosts web content in a WebView with a centred loading overlay and exposes load results as weakly
 * held events. Setting Source stops the current load, replaces the PageLoadClient and posts the
 * client setup and page load to the main looper. That client calls back into ShowErrorOverlay,
 * RaiseWebviewLoaded, RaiseOnPageLoadingErrorEvent and OnShouldOverrideUrlLoading as pages start,
 * finish, fail or navigate. On failure the view switches to about:blank before raising
 * ErrorRaised. The overlay views are built in InitialDisplaySetup, laid out in a posted callback
 * and released in Dispose.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using JetBrains.Annotations;
using WeakEvent;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/views/FindProvider/HealthShareWebView")]
    public partial class HealthShareWebView : WebView
    {
        /// <summary>
        /// Loaded after any main page error; PageLoadClient never reports its finish as a loaded
        /// page.
        /// </summary>
        private const string BLANK_URI = "about:blank";
        private readonly WeakEventSource<string> urlLoadedFailedEvent = new WeakEventSource<string>();
        private readonly WeakEventSource<string> webviewLoaded = new WeakEventSource<string>();
        /// <summary>
        /// Set only through NavigationFilter; while null, every navigation uses the WebView's
        /// default handling.
        /// </summary>
        private WeakFunc<UrlNavigationArgs, bool> shouldOverrideUrlLoading;
        private Uri uri;
        private ConstraintLayout loadingOverlay;
        private ProgressBar loadingProgressBar;
        private TextView loadingText;
        /// <summary>
        /// Replaced on every non-empty Source change, so per-source state such as the last reported
        /// address starts fresh.
        /// </summary>
        private PageLoadClient webViewClient;
        /// <summary>
        /// Runtime wrapping constructor; it builds the overlay too, provided a Context is
        /// available.
        /// </summary>
        public HealthShareWebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            InitialDisplaySetup();
        }

        public HealthShareWebView(Context context)
            : this(context, null)
        {
        }

        public HealthShareWebView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        { }

        public HealthShareWebView(Context context, IAttributeSet attrs, int defStyle)
            : this(context, attrs, defStyle, 0)
        {

        }

        public HealthShareWebView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitialDisplaySetup();
        }

        /// <summary>
        /// Raised with the failure reason, which may be null, after the view has already requested
        /// about:blank.
        /// </summary>
        public event EventHandler<string> ErrorRaised
        {
            add => urlLoadedFailedEvent.Subscribe(value);
            remove => urlLoadedFailedEvent.Unsubscribe(value);
        }

        /// <summary>
        /// Raised with an empty string once for each distinct address that finishes loading without
        /// error.
        /// </summary>
        public event EventHandler<string> PageFinished
        {
            add => webviewLoaded.Subscribe(value);
            remove => webviewLoaded.Unsubscribe(value);
        }

        /// <summary>
        /// Write-only; assigning null keeps the previous filter. A filter result of true stops the
        /// WebView from loading that request.
        /// </summary>
        public Func<UrlNavigationArgs, bool> NavigationFilter
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                shouldOverrideUrlLoading = new WeakFunc<UrlNavigationArgs, bool>(value, false);
            }
        }

        public Uri Source
        {
            get
            {
                return uri;
            }

            set
            {
                // Uri equality compares values, so assigning an equal address does nothing and
                // does not reload.
                if (uri == value)
                {
                    return;
                }

                uri = value;

                // We must stop the webview if we are loading anything
                // because we cannot replace the WebViewClient object
                // if the web view is loading something.
                StopLoading();

                // Nothing is loaded for a blank url
                if (string.IsNullOrEmpty(value?.ToString()))
                {
                    // A null or empty address ends here with the overlay hidden; the old client
                    // stays attached and the stopped page is left as it is.
                    ShowErrorOverlay(false);
                    return;
                }

                // The old client is released before a new one is made for this source, so its last
                // reported address and error flag are not carried over.
                if (webViewClient != null)
                {
                    webViewClient.Dispose();
                    webViewClient = null;
                }

                webViewClient = new PageLoadClient(this);

                // wrapping to main looper thread to protect against
                // main looper thread calls.
                var handler = new Handler(Looper.MainLooper);
                try
                {
                    // The lambda reads webViewClient and Source when it runs, not when posted, so
                    // if Source changes again in between, the latest values are used.
                    handler.Post(() =>
                    {
                        SetWebViewClient(webViewClient);

                        // Reload the web contents.
                        Settings.JavaScriptEnabled = true;

                        // Always reload the website, even when navigating backwards.

                        ClearCache(true);
                        var current = Source;
                        // A relative address cannot be loaded, so setup stops here after the
                        // client and settings have already been applied.
                        if (current == null || !current.IsAbsoluteUri)
                        {
                            return;
                        }

                        LoadUrl(current.AbsoluteUri);
                    });
                }
                finally
                {
                    if (handler != null)
                    {
                        handler.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Releases the overlay views and the client before the base view. The fields are nulled,
        /// so ShowErrorOverlay does nothing afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (loadingOverlay != null)
            {
                loadingOverlay.Dispose();
            }

            loadingOverlay = null;

            if (loadingProgressBar != null)
            {
                loadingProgressBar.ClearAnimation();
            }

            if (loadingProgressBar != null)
            {
                loadingProgressBar.Dispose();
            }

            loadingProgressBar = null;

            if (loadingText != null)
            {
                loadingText.Dispose();
            }

            loadingText = null;

            if (webViewClient != null)
            {
                webViewClient.Dispose();
            }

            webViewClient = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the overlay only when a Context exists; without one, ShowErrorOverlay has nothing
        /// to show. The views are created now but attached and constrained later in a posted
        /// callback on the view's message queue.
        /// </summary>
        private void InitialDisplaySetup()
        {
            this.SetLayerType(LayerType.Software, null);

            if (Context != null)
            {
                loadingOverlay = new ConstraintLayout(Context)
                {
                    Id = GenerateViewId(),
                    Background = Context.GetDrawable(Resource.Drawable.loading_overlay_rounded_background),
                };

                loadingProgressBar = new ProgressBar(Context)
                {
                    Id = GenerateViewId(),
                    Indeterminate = true,
                };

                loadingText = new TextView(Context)
                {
                    Id = GenerateViewId(),
                    Text = Context.GetString(Resource.String.find_provider_clear_cache_message),
                    TextAlignment = Android.Views.TextAlignment.Center,
                };

                Post(() =>
                {
                    // The progress bar is a square 80 dp on each side, converted to pixels.
                    int coordinatorSize = (int)DisplayExtensions.DpToPixels(80f);
                    var layoutParams = new FrameLayout.LayoutParams(coordinatorSize, coordinatorSize);
                    var loadingDismisser = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                    // Every child, including the guideline added below, must be in the overlay
                    // before Clone copies the children's layout into the constraint set.
                    loadingOverlay.AddView(loadingProgressBar, layoutParams);
                    loadingOverlay.AddView(loadingText, loadingDismisser);

                    // The overlay covers the whole WebView.
                    AddView(loadingOverlay, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

                    var guideline = new Guideline(Context) { Id = GenerateViewId() };

                    var parameters = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                    {
                        Orientation = ConstraintLayout.LayoutParams.Horizontal,
                    };

                    loadingOverlay.AddView(guideline, parameters);

                    ConstraintSet constraintSet = new ConstraintSet();
                    constraintSet.Clone(loadingOverlay);
                    // A horizontal guideline at half the overlay's height.
                    constraintSet.SetGuidelinePercent(guideline.Id, 0.5f);

                    constraintSet.Connect(loadingProgressBar.Id, ConstraintSet.Start, loadingOverlay.Id, ConstraintSet.Start);
                    constraintSet.Connect(loadingProgressBar.Id, ConstraintSet.End, loadingOverlay.Id, ConstraintSet.End);
                    // The bar is centred horizontally with its bottom on the guideline, and the
                    // text is centred just below it, so the pair sits around the middle of the
                    // overlay.
                    constraintSet.Connect(loadingProgressBar.Id, ConstraintSet.Bottom, guideline.Id, ConstraintSet.Top);

                    constraintSet.Connect(loadingText.Id, ConstraintSet.Start, loadingOverlay.Id, ConstraintSet.Start);
                    constraintSet.Connect(loadingText.Id, ConstraintSet.End, loadingOverlay.Id, ConstraintSet.End);
                    constraintSet.Connect(loadingText.Id, ConstraintSet.Top, loadingProgressBar.Id, ConstraintSet.Bottom);

                    constraintSet.ApplyTo(loadingOverlay);
                    loadingOverlay.Invalidate();
                });
            }
        }

        /// <summary>
        /// True shows the overlay while a page loads and false hides it; nothing happens if the
        /// overlay was never built or has been disposed.
        /// </summary>
        private void ShowErrorOverlay(bool isLoading)
        {
            if (loadingOverlay != null)
            {
                loadingOverlay.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        private void RaiseWebviewLoaded()
        {
            var handler = webviewLoaded;
            if (handler == null)
            {
                return;
            }

            // PageFinished carries no data, so an empty string is passed.
            handler.Raise(this, string.Empty);
        }

        private void RaiseOnPageLoadingErrorEvent(string errorReason)
        {
            // The failed page is replaced with about:blank before subscribers are told, and
            // PageLoadClient ignores that blank page's finish.
            LoadUrl(BLANK_URI);
            var handler = urlLoadedFailedEvent;
            if (handler == null)
            {
                return;
            }

            handler.Raise(this, errorReason);
        }

        /// <summary>
        /// Packs both addresses and the main-frame flag for the filter and returns its answer. It
        /// returns null when no filter has been set, which makes PageLoadClient fall back to
        /// default handling.
        /// </summary>
        private bool? OnShouldOverrideUrlLoading(Uri pageUrl, Uri requestUrl, bool isMainFrameNavigation)
        {
            bool? overrideUrl = null;
            UrlNavigationArgs eventData = new UrlNavigationArgs { PageUrl = pageUrl, RequestUrl = requestUrl, IsMainFrame = isMainFrameNavigation };
            WeakFunc<UrlNavigationArgs, bool> overrideDelegate = shouldOverrideUrlLoading;
            if (overrideDelegate != null)
            {
                overrideUrl = overrideDelegate.Invoke(eventData);
            }

            return overrideUrl;
        }
    }
}
