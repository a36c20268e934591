/*
 * Hosts an HTML snippet in an Android WebView and resizes the view to fit the rendered content.
 * Setting HtmlContent prefixes a stylesheet link, exposes the view itself to page script and loads
 * the markup relative to the app's asset folder. When a page finishes, the nested client collapses
 * the height, waits briefly, then runs script that reports the body height back through the
 * JavaScript bridge to Resize, which applies it on the main thread. Link taps and page loads reach
 * UrlTapped and PageLoaded through the client's weak reference to the view.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Java.Interop;

using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// Exposes this class to the Java side under the given fixed class name rather than a generated
    /// one.
    /// </summary>
    [Register("bravavel/mobile/garvarel/droid/controls/DynamicSizedWebView")]
    public class DynamicSizedWebView : WebView
    {
        /// <summary>
        /// Prepended to every HtmlContent value; the relative href resolves against the asset base
        /// URL passed to LoadDataWithBaseURL, so the stylesheet loads from the app's assets.
        /// </summary>
        private const string cssStyle = "<link rel=\"stylesheet\" type=\"text/css\" href=\"Markdown.css\" />";
        /// <summary>
        /// Holds the stylesheet-prefixed markup, so the getter returns the assigned value with that
        /// prefix in front.
        /// </summary>
        private string markdown;

        /// <summary>
        /// Kept so Dispose can release it; null until the work queued by Init has run on the main
        /// thread.
        /// </summary>
        private WeakWebViewClient contentWebViewClient;

        public event EventHandler<string> UrlTapped;

        public event EventHandler PageLoaded;

        public string HtmlContent
        {
            get { return this.markdown; }

            set
            {
                var unboundedContent = cssStyle + value;
                // Compares the prefixed string, so assigning the same value again skips the
                // reload.
                if (unboundedContent == this.markdown)
                {
                    return;
                }

                this.markdown = unboundedContent;

                // Registers the bridge under the class name that the OnPageFinished script calls.
                // Resize removes it and turns JavaScript off again, so each new load has to re-add
                // it and re-enable scripting.
                this.AddJavascriptInterface(this, nameof(DynamicSizedWebView));
                this.Settings.JavaScriptEnabled = true;
                this.LoadDataWithBaseURL("file:///android_asset/", this.markdown, "text/html; charset=utf-8", "utf-8", string.Empty);
            }
        }

        /// <summary>
        /// Called from page script with the body height in CSS pixels. Bridge calls arrive off the
        /// UI thread, so the work is posted to the main thread. Afterwards the bridge is closed, so
        /// later script calls cannot reach it. ObjectDisposedException is swallowed for a view that
        /// was disposed before the posted work ran.
        /// </summary>
        [Export("resize")]
        [JavascriptInterface]
        public void Resize(float height)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    this.Settings.JavaScriptEnabled = false;
                    this.ChangeHeight(height);

                    this.RemoveJavascriptInterface(nameof(DynamicSizedWebView));
                }
                catch (ObjectDisposedException)
                {
                }
            });
        }

        public DynamicSizedWebView(Context context)
            : base(context)
        {
            this.Init();
        }

        public DynamicSizedWebView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.Init();
        }

        public DynamicSizedWebView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.Init();
        }

        public DynamicSizedWebView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.Init();
        }

        protected DynamicSizedWebView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.Init();
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the client before the base view is disposed.
            this.contentWebViewClient?.Dispose();
            this.contentWebViewClient = null;
            base.Dispose(disposing);
        }

        private void Init()
        {
            // Creating the client and enabling DOM storage are queued to the main thread rather
            // than run inline, so they take effect only after construction returns.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.contentWebViewClient = new WeakWebViewClient(this);
                this.SetWebViewClient(this.contentWebViewClient);

                this.Settings.DomStorageEnabled = true;
            });
        }

        private void ChangeHeight(float height)
        {
            if (this.Resources?.DisplayMetrics is null)
            {
                return;
            }

            // Converts CSS pixels to device pixels: a height of 200 at density 2.5 gives 500. The
            // cast truncates, so 200.3 at 2.5 gives 500 rather than 500.75.
            var scaledHeight = (int)(height * this.Resources.DisplayMetrics.Density);

            // Only RelativeLayout and LinearLayout parents get new layout parameters. With any
            // other parent, or with a LinearLayout whose parameters are of another type, the
            // height stays as it is, but a layout pass is still requested.
            if (this.Parent is RelativeLayout)
            {
                var widthLayoutParams = new RelativeLayout.LayoutParams(this.LayoutParameters)
                {
                    Height = scaledHeight,
                    Width = ViewGroup.LayoutParams.MatchParent,
                };
                this.LayoutParameters = widthLayoutParams;
            }
            else if (this.Parent is LinearLayout)
            {
                if (this.LayoutParameters is LinearLayout.LayoutParams linearLayout)
                {
                    // Start, end, top and bottom margins are copied explicitly from the current
                    // parameters; the width is forced to match the parent.
                    var widthLayoutParams = new LinearLayout.LayoutParams(this.LayoutParameters)
                    {
                        Height = scaledHeight,
                        Width = ViewGroup.LayoutParams.MatchParent,
                        MarginStart = linearLayout.MarginStart,
                        MarginEnd = linearLayout.MarginEnd,
                        BottomMargin = linearLayout.BottomMargin,
                        TopMargin = linearLayout.TopMargin,
                    };
                    this.LayoutParameters = widthLayoutParams;
                }
            }

            // Marks this view dirty and asks the hierarchy to lay out again, so the new height
            // takes effect.
            this.ForceLayout();
            this.RequestLayout();
        }

        private void UrlTap(string url)
        {
            var handler = this.UrlTapped;
            handler?.Invoke(this, url);
        }

        private void OnPageLoaded()
        {
            var handler = this.PageLoaded;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Holds the view only weakly, so the client does not keep it alive. When the target has
        /// been collected or was never set, tap and load notifications are dropped.
        /// </summary>
        private class WeakWebViewClient : WebViewClient
        {
            private readonly WeakReference<DynamicSizedWebView> referenceTarget;

            /// <summary>
            /// Runtime-created instances get an empty reference, so they never raise events on a
            /// view.
            /// </summary>
            public WeakWebViewClient(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer) => this.referenceTarget = new WeakReference<DynamicSizedWebView>(null);

            public WeakWebViewClient(DynamicSizedWebView target) => this.referenceTarget = new WeakReference<DynamicSizedWebView>(target);

            /// <summary>
            /// The height script is sent only after the 100 ms delay. PageLoaded fires as soon as
            /// that script is queued, which can be before Resize has applied the new height.
            /// </summary>
            public override async void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                try
                {
                    // Zero out the height when asking for the content height.
                    // Otherwise ContentHeight incorrectly accounts for the previous height.
                    var layoutParams = view.LayoutParameters;
                    if (layoutParams is not null)
                    {
                        layoutParams.Height = 0;
                        view.LayoutParameters = layoutParams;
                    }

                    // Wait for the height to properly update
                    await Task.Delay(100);
                    // Script calls resize on the bridge object registered under the class name,
                    // which reaches Resize through the JavaScript bridge.
                    view.LoadUrl("javascript:(function(){window." + nameof(DynamicSizedWebView) + ".resize(document.body.getBoundingClientRect().height);})()");
                    base.OnPageFinished(view, url);
                    this.PageLoaded();
                }
                catch (ObjectDisposedException)
                {
                }
            }

            /// <summary>
            /// Every navigation the page attempts is cancelled by returning true and reported
            /// through UrlTapped instead; the url is null when the request carries no Url.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
            {
                var uri = request.Url;
                var url = uri?.ToString();
                UrlTap(url);
                return true;
            }

            private void UrlTap(string url)
            {
                if (this.referenceTarget.TryGetTarget(out var target))
                {
                    target.UrlTap(url);
                }
            }

            private void PageLoaded()
            {
                if (this.referenceTarget.TryGetTarget(out var target))
                {
                    target.OnPageLoaded();
                }
            }
        }
    }
}
