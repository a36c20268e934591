/*
 * Hosts web pages in an Android WebView behind an overlay that shows a spinner and an error text
 * while a page loads, and turns navigation, load and error callbacks into two events. Assigning
 * Url stops the current load, builds a fresh nested client and posts the page load to the main
 * looper. The nested client shows the overlay when a page starts and hides it when the page
 * finishes. It raises PageFinished once per distinct successful address, and on a main-frame error
 * it loads the blank page and raises PageFailed. Link clicks can be vetoed through the optional
 * NavigationFilter delegate, which receives a NavigationRequest.
 */
using System;
using System.Net;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using JetBrains.Annotations;
using WeakEvent;

namespace App.Claims
{
    // Android web view with a loading overlay, navigation filtering and
    // page load events.
    [Register("bravavel/mobile/mybupa/droid/views/FindProvider/HealthShareWebView")]
    public class ProviderWebView : WebView
    {
        #region Constant Fields

        /// <summary>
        /// Finishes for this address never raise PageFinished, so the blank page loaded by
        /// SendErrorMessageToBus after an error is not reported as a success.
        /// </summary>
        private const string BlankUrl = "about:blank";

        #endregion

        #region Fields

        /// <summary>
        /// Backs the PageFailed event and is raised by SendErrorMessageToBus with the error
        /// message, which may be null.
        /// </summary>
        private readonly WeakEventSource<string>
            _pageFailed = new WeakEventSource<string>();

        /// <summary>
        /// Backs the PageFinished event and is raised by SendErrorMessageToBus's sibling
        /// SendInfoMessageToBus with an empty string.
        /// </summary>
        private readonly WeakEventSource<string>
            _pageFinished = new WeakEventSource<string>();

        /// <summary>
        /// Stays null until NavigationFilter is assigned a non-null delegate, and while it is null
        /// ShouldStartNavigation returns null.
        /// </summary>
        private WeakFunc<NavigationRequest, bool>
            _navigationFilter;

        /// <summary>
        /// Holds the last address assigned through Url; the posted load action reads it when the
        /// action runs, not when it was posted.
        /// </summary>
        private Uri
            _url;

        /// <summary>
        /// Covers the whole web view and holds the spinner and the error text; it stays null when
        /// Context was null at construction.
        /// </summary>
        private ConstraintLayout
            _overlayLayout;

        private ProgressBar
            _loadingSpinner;

        private TextView
            _errorText;

        /// <summary>
        /// Replaced on every non-empty Url change, so each new address starts with a client whose
        /// duplicate and success tracking is fresh.
        /// </summary>
        private ProviderWebViewClient
            _webViewClient;

        #endregion

        #region Constructors

        /// <summary>
        /// Used when the runtime wraps an existing Java object; it still builds the overlay through
        /// InitWebView.
        /// </summary>
        public ProviderWebView(nint handle, JniHandleOwnership transfer)
            : base(
                handle,
                transfer)
        {
            InitWebView();
        }

        /// <summary>
        /// The one, two and three argument constructors chain down to the four argument one with
        /// null attributes and zero styles.
        /// </summary>
        public ProviderWebView(Context
            context)
            : this(
                context,
                null)
        {
        }

        public ProviderWebView(Context context,
            IAttributeSet
                attrs)
            : this(context,
                attrs,
                0)
        {
        }

        public ProviderWebView(Context context,
            IAttributeSet attrs, int defStyleAttr)
            : this(context,
                attrs,
                defStyleAttr,
                0)
        {
        }

        public ProviderWebView(
            [NotNullAttribute] Context context,
            IAttributeSet attrs,
            int defStyleAttr,
            int defStyleRes) : base(context,
            attrs,
            defStyleAttr, defStyleRes)
        {
            // Builds the overlay views; their layout is deferred by a Post inside InitWebView.
            InitWebView();
        }

        #endregion
        
        #region Events

        public event EventHandler<string>
            PageFailed
        {
            // Forwards subscriptions to the weak event source rather than a plain delegate field.
            add => _pageFailed.Subscribe(value);
            remove => _pageFailed.Unsubscribe(value);
        }

        public event EventHandler<string>
            PageFinished
        {
            add => _pageFinished.Subscribe(value);
            remove => _pageFinished.Unsubscribe(value);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Write-only; assigning null is ignored, so a filter once set stays in place unless
        /// another non-null delegate replaces it.
        /// </summary>
        public Func<NavigationRequest, bool>
            NavigationFilter
        {
            set
            {
                if (value == null) return;
                _navigationFilter =
                    new WeakFunc<NavigationRequest, bool>(
                        value, false);
            }
        }

        /// <summary>
        /// Hides WebView.Url with a Uri-typed property that drives loading; reading it returns the
        /// last assigned value, not the page currently shown.
        /// </summary>
        public new Uri
            Url
        {
            get => _url;

            set {
                // Assigning the same address again, including null after null, does nothing and
                // does not reload.
                if (_url == value) return;

                _url = value;

                StopLoading();

                // A null address, or one whose text is empty, only hides the overlay and keeps the
                // existing client; nothing new loads.
                if (string.IsNullOrEmpty(value?.ToString()))
                {
                    SetConstraintLayoutVisibility(false);
                    return;
                }

                // The previous client is disposed before a new one is built, so callbacks from the
                // old load are no longer tied to this view's state.
                if (_webViewClient != null)
                {
                    _webViewClient.Dispose();
                    _webViewClient = null;
                }

                _webViewClient =
                    new ProviderWebViewClient(this);
                // The client setup and page load are posted to the main looper, so they run on the
                // UI thread after the setter returns.
                using (Handler h = new Handler(
                    Looper
                        .MainLooper))
                {
                    h.Post(() =>
                        {
                            SetWebViewClient(_webViewClient);
                            Settings
                                .JavaScriptEnabled =
                                true;
                            // Passing true clears disk-cached files as well as memory, so each
                            // load fetches the page afresh.
                            ClearCache(true);
                            // Read when the action runs: a later null or relative address
                            // loads nothing.
                            var current = _url;
                            if (current == null || !current.IsAbsoluteUri) return;
                            LoadUrl(current
                                .AbsoluteUri);
                        }
                    );
                }
            }
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Releases the overlay children and the client before the base WebView; each field is
        /// nulled so later calls such as SetConstraintLayoutVisibility skip them.
        /// </summary>
        protected override void Dispose(
    bool disposing)
    {
        if (_overlayLayout != null) _overlayLayout.Dispose();
        _overlayLayout = null;
        if (_loadingSpinner != null)
            _loadingSpinner.ClearAnimation();
        if (_loadingSpinner != null) _loadingSpinner.Dispose();
        _loadingSpinner = null;
        if (_errorText != null) _errorText.Dispose();
        _errorText = null;
        if (_webViewClient != null) _webViewClient.Dispose();
        _webViewClient = null;

        base.Dispose(disposing);
    }


        #endregion

        #region Methods

        private void InitWebView()
        {
            // Forces software rendering for this view and its children, including the overlay.
            SetLayerType(LayerType.Software, null);

            // Without a Context no overlay is built, and the later null checks on _overlayLayout
            // make showing and hiding it a no-op.
            if (Context == null) return;

            // Each child gets a generated id because ConstraintSet refers to views only by id;
            // without ids Clone and Connect would have nothing to bind.
            _overlayLayout =
                new ConstraintLayout(Context)
                {
                    Id = View.GenerateViewId(),
                    Background = Context.GetDrawable(
                        Resource.Color.transparent_black)
                };

            _loadingSpinner =
                new ProgressBar(
                    Context)
                {
                    Id = View
                        .GenerateViewId(),
                    Indeterminate =
                        true
                };

            _errorText =
                new TextView(Context)
                {
                    Id = View.GenerateViewId(),
                    Text = Context.GetString(
                        Resource.String.something_went_wrong),
                    TextAlignment =
                        Android.Views.TextAlignment
                            .Center
                };

            // Layout is deferred to the view's message queue, so the overlay is added and
            // constrained after construction has finished.
            Post(() =>
                {
                    // The value 80 passed through DensityExtensions.ToPixels and truncated to int
                    // sets both the width and the height of the spinner.
                    var padding =
                        ((int)
                            DensityExtensions
                                .ToPixels(
                                    80f));
                    var loadingSpinnerLayoutParams =
                        new FrameLayout
                            .LayoutParams(
                                padding,
                                padding);

                    ViewGroup
                            .LayoutParams
                        viewGroupLayoutParams =
                            new
                                ViewGroup
                                    .LayoutParams(
                                        ConstraintLayout.LayoutParams
                                            .WrapContent,
                                        ConstraintLayout
                                            .LayoutParams
                                            .WrapContent);

                    // The spinner and the text must be added before constraintSet.Clone, because
                    // Clone copies constraints only for children already present.
                    _overlayLayout
                        .AddView(
                            _loadingSpinner,
                            loadingSpinnerLayoutParams);

                    _overlayLayout
                        .AddView(
                            _errorText,
                            viewGroupLayoutParams);

                    FrameLayout
                            .LayoutParams
                        frameLayoutParams =
                            new
                                FrameLayout
                                    .LayoutParams(
                                        ViewGroup
                                            .LayoutParams
                                            .MatchParent,
                                        ViewGroup
                                            .LayoutParams
                                            .MatchParent);

                    // Added with MatchParent in both directions, the overlay covers the whole web
                    // content; showing or hiding it is done only on the overlay as a whole.
                    this.AddView(
                        _overlayLayout,
                        frameLayoutParams);

                    // A horizontal guideline at half the overlay's height anchors the vertical
                    // layout.
                    Guideline guideline =
                        new Guideline(
                            Context)
                        {
                            Id = View
                                .GenerateViewId()
                        };
                    ConstraintLayout
                            .LayoutParams
                        guidelineLayoutParams =
                            new ConstraintLayout
                                    .LayoutParams(
                                        ViewGroup
                                            .LayoutParams
                                            .WrapContent,
                                        ViewGroup
                                            .LayoutParams
                                            .WrapContent)
                            {
                                Orientation =
                                    ConstraintLayout
                                        .LayoutParams
                                        .Horizontal
                            };
                    _overlayLayout.AddView(
                        guideline,
                        guidelineLayoutParams);

                    ConstraintSet
                            constraintSet =
                                new
                                    ConstraintSet();
                    constraintSet
                        .Clone(
                            _overlayLayout);
                    // Places the guideline at 0.5, the vertical middle of the overlay.
                    constraintSet
                        .SetGuidelinePercent(
                            guideline
                                .Id,
                            0.5f);
                    // The start and end links to the overlay centre the spinner horizontally, and
                    // its bottom link puts it just above the middle line.
                    constraintSet
                        .Connect(
                            _loadingSpinner
                                .Id,
                            (int)
                            ConstraintSet
                                .Start,
                            _overlayLayout
                                .Id,
                            (int)
                            ConstraintSet
                                .Start);
                    constraintSet
                        .Connect(
                            _loadingSpinner
                                .Id,
                            (int)
                            ConstraintSet
                                .End,
                            _overlayLayout
                                .Id,
                            (int)
                            ConstraintSet
                                .End);
                    constraintSet
                        .Connect(
                            _loadingSpinner
                                .Id,
                            (int)
                            ConstraintSet
                                .Bottom,
                            guideline
                                .Id,
                            (int)
                            ConstraintSet
                                .Top);
                    // The error text is centred horizontally and hangs just below the spinner; it
                    // has no visibility of its own, so it shows whenever the overlay does.
                    constraintSet
                        .Connect(
                            _errorText
                                .Id,
                            (int)
                            ConstraintSet
                                .Start,
                            _overlayLayout
                                .Id,
                            (int)
                            ConstraintSet
                                .Start);
                    constraintSet
                        .Connect(
                            _errorText
                                .Id,
                            (int)
                            ConstraintSet
                                .End,
                            _overlayLayout
                                .Id,
                            (int)
                            ConstraintSet
                                .End);
                    constraintSet
                        .Connect(
                            _errorText
                                .Id,
                            (int)
                            ConstraintSet
                                .Top,
                            _loadingSpinner
                                .Id,
                            (int)
                            ConstraintSet
                                .Bottom);
                    // Writes the cloned and edited constraints back onto the overlay's children;
                    // until then the Connect calls have no effect.
                    constraintSet
                        .ApplyTo(
                            _overlayLayout);

                    _overlayLayout
                        .Invalidate();
                }
            );
        }

        /// <summary>
        /// Uses Gone rather than Invisible when hiding, so the hidden overlay takes no layout
        /// space.
        /// </summary>
        private void SetConstraintLayoutVisibility(
            bool visible)
        {
            if (_overlayLayout != null)
                _overlayLayout.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Called only by the client's OnPageFinished after a successful, new, non-blank address;
        /// subscribers get an empty string.
        /// </summary>
        private void SendInfoMessageToBus()
        {
            var bus = _pageFinished;
            if (bus == null) return;

            bus.Raise(this, string.Empty);
        }

        /// <summary>
        /// Loads the blank page first so the failed content is replaced. That load's own finish is
        /// then filtered out by the BlankUrl check, and PageFailed is raised afterwards.
        /// </summary>
        private void SendErrorMessageToBus(
            string message)
        {
            LoadUrl(
                "about:blank");

            var bus = _pageFailed;
            if (bus == null) return;

            bus.Raise(this, message);
        }

        /// <summary>
        /// Returns null when no filter is set, which tells ShouldOverrideUrlLoading to fall back to
        /// default handling; otherwise it returns the filter's answer unchanged.
        /// </summary>
        private bool? ShouldStartNavigation(Uri sourceUri, Uri targetUri, bool isMainFrame)
        {
            var args =
                new NavigationRequest
                {
                    SourceUri = sourceUri,
                    TargetUri = targetUri,
                    IsMainFrame = isMainFrame
                };

            var handler = _navigationFilter;
            if (handler == null) return null;

            return handler.Invoke(args);
        }

        #endregion


        #region Inner Classes

        /// <summary>
        /// Holds the web view only through a weak reference, and every callback does nothing for
        /// the view once the target has been collected.
        /// </summary>
        private class ProviderWebViewClient : WebViewClient
    {
        #region Fields

        /// <summary>
        /// Stays null when the client is created from a JNI handle, and each callback checks for
        /// that before using it.
        /// </summary>
        private readonly WeakReference<ProviderWebView> _webViewReference;
        /// <summary>
        /// Remembers the last reported address so that a repeated finish for the same address
        /// raises PageFinished only once; the first finish after a new client always raises.
        /// </summary>
        private string _lastFinishedUrl;
        /// <summary>
        /// Set true when a page starts and false by ReportError, so a load that failed does not
        /// also raise PageFinished when it ends.
        /// </summary>
        private bool _loadSucceeded = true;

        #endregion
        
        #region Constructors

        public
            ProviderWebViewClient(ProviderWebView webView)
        {
            _webViewReference =
                new WeakReference<
                    ProviderWebView>(webView);
        }

        public ProviderWebViewClient(nint handle,
            JniHandleOwnership transfer) : base(
            handle,
            transfer)
        {
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Hides the overlay on every finish, successful or not, and reports only successful, new,
        /// non-blank addresses.
        /// </summary>
        public override void OnPageFinished(
            WebView view,
            string? url)
        {
            if (_webViewReference != null &&
                _webViewReference
                    .TryGetTarget(
                        out ProviderWebView webView))
            {
                webView
                    .SetConstraintLayoutVisibility(
                        false);
                if (_loadSucceeded &&
                    url != _lastFinishedUrl &&
                    url !=
                    BlankUrl)
                {
                    _lastFinishedUrl =
                        url;
                    webView
                        .SendInfoMessageToBus();
                }
            }
        }

        /// <summary>
        /// Resets success tracking for the new load and shows the overlay. The blank page loaded
        /// after an error also passes through here.
        /// </summary>
        public override void
            OnPageStarted(WebView view,
                string? url, Bitmap? favicon)
        {
            _loadSucceeded = true;

            base.OnPageStarted(
                view,
                url,
                favicon);

            if (_webViewReference != null &&
                _webViewReference
                    .TryGetTarget(
                        out ProviderWebView
                            webView))
                webView
                    .SetConstraintLayoutVisibility(
                        true);
        }

        /// <summary>
        /// Built from view.Url as the source and the request address as the target, with the
        /// main-frame flag taken from the request.
        /// </summary>
        public override
            bool ShouldOverrideUrlLoading(
                WebView view,
                IWebResourceRequest request)
        {
            if (_webViewReference != null &&
                _webViewReference
                    .TryGetTarget(
                        out ProviderWebView webView) &&
                view != null &&
                request != null &&
                !string.IsNullOrEmpty(view.Url) &&
                request.Url != null)
            {
                // A null result means no filter is set, and the default WebView handling applies,
                // as it does when either address is missing. Any value from the filter is returned
                // directly, and in Android's contract true stops the WebView from loading the
                // target itself.
                bool?
                    shouldContinueLoading =
                        webView
                            .ShouldStartNavigation(
                                new Uri(view
                                    .Url),
                                new Uri(
                                    request
                                        .Url
                                        ?.ToString() ??
                                    string.Empty),
                                request
                                    .IsForMainFrame);

                if (shouldContinueLoading.HasValue)
                    return
                        shouldContinueLoading
                            .Value;
            }

            // The base decision applies when the view is gone, an argument or address is missing,
            // or the filter returned null.
            return base
                .ShouldOverrideUrlLoading(
                    view,
                    request);
        }

        public override void
            OnReceivedHttpError(
                WebView view,
                IWebResourceRequest request,
                WebResourceResponse
                    errorResponse)
        {
            // Only non-success statuses of the main document that carry a reason phrase count as
            // failures; Android calls this for every resource on the page.
            if (errorResponse == null ||
                request?.IsForMainFrame == false ||
                HttpStatusCodeExtensions
                    .IsSuccessStatusCode(
                        (HttpStatusCode)errorResponse
                            .StatusCode) ||
                string.IsNullOrEmpty(
                    errorResponse
                        .ReasonPhrase))
                return;

            ReportError(
                errorResponse
                    .ReasonPhrase);
        }

        public override void
            OnReceivedError(
                WebView view,
                IWebResourceRequest request,
                WebResourceError
                    error)
        {
            // Network level failures of the main document are reported even when the description
            // is null.
            if (request?.IsForMainFrame == false) return;
            // A null error passes a null message through ReportError to the PageFailed
            // subscribers.
            ReportError(
                error?
                    .Description);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Marks the load as failed before notifying, so the finish callback of the same load skips
        /// PageFinished; the web view then loads the blank page and raises PageFailed.
        /// </summary>
        private void ReportError(
            string? message)
        {
            _loadSucceeded = false;
            if (_webViewReference != null &&
                _webViewReference
                    .TryGetTarget(
                        out ProviderWebView webView))
                webView
                    .SendErrorMessageToBus(
                        message);
        }

        #endregion
    }

        #endregion
    }

    /// <summary>
    /// Mutable data holder built by ShouldStartNavigation for each link request and passed to the
    /// navigation filter.
    /// </summary>
    public class NavigationRequest
    {
        private Uri _sourceUri;

        private Uri _targetUri;

        /// <summary>
        /// True when the request targets the top-level document rather than a subframe.
        /// </summary>
        private bool _isMainFrame;

        public Uri SourceUri
        {
            get { return _sourceUri; }
            set { _sourceUri = value; }
        }

        public Uri TargetUri
        {
            get { return _targetUri; }
            set { _targetUri = value; }
        }

        public bool IsMainFrame
        {
            get { return _isMainFrame; }
            set { _isMainFrame = value; }
        }
    }
}
