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
using Java.Interop;
using JetBrains.Annotations;
using WeakEvent;
using Resource = Bravavel.Mobile.MyBravavel.Droid.Resource;

// ReSharper disable once CheckNamespace
namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/views/payments/directdebit/CreditCardWebView")]
    public class CreditCardWebView : WebView
    {
        private const string JavascriptInterfaceName = "android";

        private Uri url = null!;
        private ConstraintLayout? overlay;
        private ProgressBar? progressBar;
        private TextView? loadingText;
        private TokenBridge? webAppInterface;

        private readonly WeakEventSource<string> errorReceived = new WeakEventSource<string>();
        private readonly WeakEventSource<string> tokenReceived = new WeakEventSource<string>();

        public CreditCardWebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            init();
        }

        public CreditCardWebView(Context context) : this(context, null)
        {
        }

        public CreditCardWebView(Context context, IAttributeSet? attrs) : this(context, attrs, 0)
        {
        }

        public CreditCardWebView(Context context, IAttributeSet? attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public CreditCardWebView([NotNull] Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            init();
        }

        public event EventHandler<string> TokenReceived
        {
            add => this.tokenReceived.Subscribe(value);
            remove => this.tokenReceived.Unsubscribe(value);
        }

        public event EventHandler<string> ErrorOccurred
        {
            add => this.errorReceived.Subscribe(value);
            remove => this.errorReceived.Unsubscribe(value);
        }

        public Uri Url
        {
            get => this.url;
            set
            {
                if (this.url == value)
                {
                    return;
                }

                this.url = value;

                this.StopLoading();

                if (string.IsNullOrEmpty(value.ToString()))
                {
                    this.SetLoading(false);
                    return;
                }

                using (Handler mainHandler = new Handler(Looper.MainLooper!))
                {
                    mainHandler.Post(() =>
                    {
                       SetWebViewClient(new PageStateClient(this));

                       Settings.JavaScriptEnabled = true;
                       ClearCache(true);
                       RemoveJavascriptInterface(JavascriptInterfaceName);

                       if (webAppInterface == null)
                       {
                           webAppInterface = new TokenBridge();
                           webAppInterface.TokenReceived += this.tokenReceivedPassThrough;
                           webAppInterface.ErrorReceived += this.errorReceivedPassThrough;
                       }

                       AddJavascriptInterface(webAppInterface, JavascriptInterfaceName);

                       LoadUrl(this.url.AbsoluteUri);
                    });
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (webAppInterface != null)
            {
                webAppInterface.TokenReceived -= this.tokenReceivedPassThrough;
                webAppInterface.ErrorReceived -= this.errorReceivedPassThrough;
                webAppInterface.Dispose();
                webAppInterface = null!;
            }

            overlay?.Dispose();
            overlay = null!;

            progressBar?.ClearAnimation();
            progressBar?.Dispose();
            progressBar = null!;

            loadingText?.Dispose();
            loadingText = null!;

            base.Dispose(disposing);
        }

        private void init()
        {
#if DEBUG
            // Required to open bootstrap debugger
            SetWebContentsDebuggingEnabled(true);
#endif

            // Suppresses white page rendering on loading due to end-user GPU acceleration of hardware rendering
            SetLayerType(LayerType.Software, null);

            if (Context == null)
            {
                return;
            }

            this.overlay = new ConstraintLayout(Context)
            {
                Id = GenerateViewId(),
                Background = Context.GetDrawable(Resource.Drawable.gradient_light)
            };

            this.progressBar = new ProgressBar(Context)
            {
                Id = GenerateViewId(),
                Indeterminate = true
            };

            this.loadingText = new TextView(Context)
            {
                Id = GenerateViewId(),
                Text = Context.GetString(Resource.String.loading),
                TextAlignment = Android.Views.TextAlignment.Center
            };

            // Makes sure the views are added once the main thread processes its queue
            Post(() =>
            {
                int progressFixedDimens = (int)DisplayExtensions.DpToPixels(80f);

                FrameLayout.LayoutParams spinnerLayoutParams = new FrameLayout.
                    LayoutParams(progressFixedDimens, progressFixedDimens);

                ViewGroup.LayoutParams textLayoutParams = new ViewGroup.
                    LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                this.overlay.AddView(this.progressBar, spinnerLayoutParams);

                this.overlay.AddView(this.loadingText, textLayoutParams);

                FrameLayout.LayoutParams overlayLayoutParams = new FrameLayout.LayoutParams(-1, -1);
                AddView(this.overlay, overlayLayoutParams);

                Guideline guideline = new Guideline(Context)
                {
                    Id = GenerateViewId()
                };

                // Guideline is an invisible line that serves as a parent to where we can anchor the views at a specific percentage
                ConstraintLayout.LayoutParams guidelineLayoutParams = new ConstraintLayout.LayoutParams(-2, -2)
                {
                    Orientation = ConstraintLayout.LayoutParams.Horizontal
                };

                // Please refer to the link below for reference
                // https://stackoverflow.com/questions/37400191/android-split-screen-in-percentage-with-constraintlayout
                this.overlay.AddView(guideline, guidelineLayoutParams);

                ConstraintSet constraintSet = new ConstraintSet();
                constraintSet.Clone(this.overlay);

                // Sets the position of the guideline at 50% of the overlay's height
                constraintSet.SetGuidelinePercent(guideline.Id, 0.50f);

                constraintSet.Connect(this.progressBar.Id, ConstraintSet.Start, this.overlay.Id, ConstraintSet.Start);
                constraintSet.Connect(this.progressBar.Id, ConstraintSet.End, this.overlay.Id, ConstraintSet.End);

                // This is the bottom of the progress to the guideline
                constraintSet.Connect(this.progressBar.Id, ConstraintSet.Bottom, guideline.Id, ConstraintSet.Top);

                // This constraint sets the horizontal alignment of the progress and text views to the center of the main parent
                constraintSet.Connect(this.loadingText.Id, ConstraintSet.Start, this.overlay.Id, ConstraintSet.Start);
                constraintSet.Connect(this.loadingText.Id, ConstraintSet.End, this.overlay.Id, ConstraintSet.End);

                // This is the top of the text to the bottom of the progress
                constraintSet.Connect(this.loadingText.Id, ConstraintSet.Top, this.progressBar.Id, ConstraintSet.Bottom);

                constraintSet.ApplyTo(this.overlay);
                this.overlay.Invalidate();
            });
        }

        private void SetLoading(bool loading)
        {
            if (this.overlay == null)
            {
                return;
            }

            this.overlay!.Visibility = loading ? ViewStates.Visible : ViewStates.Gone;
        }

        private void onErrorReceived(string errorMessage)
        {
            this.LoadUrl("about:blank");
            this.errorReceived.Raise(this, errorMessage);
        }

        private void tokenReceivedPassThrough(object? s, string e) => this.tokenReceived.Raise(this, e);

        private void errorReceivedPassThrough(object? s, string e) => this.errorReceived.Raise(this, e);

        private class TokenBridge : Java.Lang.Object
        {
            public TokenBridge()
            {
            }

            public TokenBridge(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public event EventHandler<string>? TokenReceived;

            public event EventHandler<string>? ErrorReceived;

            [JavascriptInterface]
            [Java.Interop.Export("submitToAndroid")]
            public void ReceiveToken(string token) => this.TokenReceived?.Invoke(this, token);

            [JavascriptInterface]
            [Java.Interop.Export("errorReceived")]
            public void ReceiveError(string errorMessage) => this.ErrorReceived?.Invoke(this, errorMessage);
        }

        private class PageStateClient : WebViewClient
        {
            private readonly WeakReference<CreditCardWebView> webViewWeakReference = null!;

            public PageStateClient(CreditCardWebView webView) =>
                this.webViewWeakReference = new WeakReference<CreditCardWebView>(webView);

            public PageStateClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public override void OnPageFinished(WebView? view, string? url)
            {
                if (this.webViewWeakReference.TryGetTarget(out CreditCardWebView? webView))
                {
                    webView.SetLoading(false);
                }
            }

            public override void OnPageStarted(WebView? view, string? url, Bitmap? favicon)
            {
                base.OnPageStarted(view, url, favicon);
                if (this.webViewWeakReference.TryGetTarget(out CreditCardWebView? webView))
                {
                    webView.SetLoading(true);
                }
            }

            public override void OnReceivedHttpError(WebView? view, IWebResourceRequest? request, WebResourceResponse? errorResponse)
            {
                HttpStatusCode statusCode = (HttpStatusCode)errorResponse!.StatusCode;

                if (HttpStatusChecks.IsServerError(statusCode) && !string.IsNullOrEmpty(errorResponse.ReasonPhrase))
                {
                    this.notifyError($"Status Code: {errorResponse.ReasonPhrase} for {request!.Url}");
                }
            }

            // This is invoked when a general error has occurred in the web view
            public override void OnReceivedError(WebView? view, IWebResourceRequest? request, WebResourceError? error)
            {
                // A failed icon or script does not stop the page, so only the page itself counts.
                if (request?.IsForMainFrame == true)
                {
                    this.notifyError($"Status Code: {error?.Description} for {request.Url}");
                }
            }

            private void notifyError(string message)
            {
                if (this.webViewWeakReference.TryGetTarget(out CreditCardWebView? webView))
                {
                    webView.onErrorReceived(message);
                }
            }
        }
    }
}
