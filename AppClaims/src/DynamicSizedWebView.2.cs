/*
 * A WebView that shows an HTML fragment after a stylesheet link, loads it against the app's asset
 * folder and then sizes its own height to the rendered page. Setting HtmlContent exposes the view
 * to JavaScript as Resize and loads the page. When loading finishes, the nested client collapses
 * the height to zero, waits briefly and runs a script that sends the body's scroll height back to
 * Resize. Resize converts that height to pixels on the main thread and updates the layout params.
 * The client holds the view only through a weak reference and forwards link taps and load
 * completion as the UrlTapped and PageLoaded events.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Microsoft.Maui.ApplicationModel;
using Java.Interop;

namespace App.Claims
{
	[Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/DynamicSizedWebView")]
	public class DynamicSizedWebView : WebView
	{
		/// <summary>
		/// Goes in front of every fragment; the relative href resolves against the asset base URL
		/// used when loading.
		/// </summary>
		private const string PageTemplateBootstrapClasses = "<link rel=\"stylesheet\" type=\"text/css\" href=\"Markdown.css\" />";

		/// <summary>
		/// Holds the full page with the stylesheet link, so the getter does not return the value
		/// that was set.
		/// </summary>
		private string rawContent;
		private WeakWebViewClient? webViewClient;
		private EventHandler<string>? urlTapped;
		private EventHandler? pageLoaded;

		public event EventHandler<string> UrlTapped
		{
			add => this.urlTapped += value;
			remove => this.urlTapped -= value;
		}

		public event EventHandler? PageLoaded
		{
			add => this.pageLoaded += value;
			remove => this.pageLoaded -= value;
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

		public DynamicSizedWebView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
			Init();
		}

		public string HtmlContent
		{
			get => this.rawContent;
			set
			{
				var html = PageTemplateBootstrapClasses + value;
				// Setting the same fragment again skips the reload and the resize cycle that would
				// follow.
				if (this.rawContent == html)
				{
					return;
				}

				this.rawContent = html;
				// Re-registered on every load because Resize removes the interface and turns
				// JavaScript off after each resize.
				this.AddJavascriptInterface(this, "Resize");
				this.Settings.JavaScriptEnabled = true;
				this.LoadDataWithBaseURL("file:///android_asset/", this.rawContent, "text/html", "utf-8", string.Empty);
			}
		}

		[Export("resize")]
		[JavascriptInterface]
		public void Resize(float height)
		{
			MainThread.BeginInvokeOnMainThread(() =>
			{
				// The posted work can run after the view has been disposed; that case is ignored.
				try
				{
					// Android WebView bug workaround
					// http://stackoverflow.com/questions/33347520/javascript-androidinterface-with-subsequent-loaddata-calls-is-periodically-unre
					this.Settings.JavaScriptEnabled = false;
					this.ResizeInternal(height);
					this.RemoveJavascriptInterface("Resize");
				}
				catch (ObjectDisposedException)
				{
				}
			});
		}

        protected override void Dispose(bool disposing)
        {
            // Disposes the client created in SetUpWebViewClient.
            this.webViewClient?.Dispose();
            this.webViewClient = null!;
            
            base.Dispose(disposing);
        }

        private void ResizeInternal(float height)
		{
			if (this.Resources?.DisplayMetrics is null)
				return;

			// Scales by screen density and truncates the result: a height of 300 at density 2.75
			// gives 825 pixels.
			var heightPixels = (int)(height * (this.Resources.DisplayMetrics.Density));

			// The new height is applied only under a RelativeLayout or LinearLayout parent; under
			// other parents only a layout pass is requested.
			if (Parent is Android.Widget.RelativeLayout)
			{
				var layoutParams = new RelativeLayout.LayoutParams(this.LayoutParameters)
				{
					Height = heightPixels,
					Width = ViewGroup.LayoutParams.MatchParent
				};

				this.LayoutParameters = layoutParams;
			}
			else if (Parent is Android.Widget.LinearLayout)
			{
				if (this.LayoutParameters is LinearLayout.LayoutParams currentLinearLayoutParms)
				{
					// The copy constructor takes the base-typed params, so the margins are copied
					// over explicitly to keep them.
					var linearLayoutParms = new LinearLayout.LayoutParams(this.LayoutParameters)
					{
						Height = heightPixels,
						Width = ViewGroup.LayoutParams.MatchParent,
						MarginStart = currentLinearLayoutParms.MarginStart,
						MarginEnd = currentLinearLayoutParms.MarginEnd,
						BottomMargin = currentLinearLayoutParms.BottomMargin,
						TopMargin = currentLinearLayoutParms.TopMargin,
					};

					this.LayoutParameters = linearLayoutParms;
				}
			}

			this.ForceLayout();
			this.RequestLayout();
		}

		private void OnUrlTapped(string url)
		{
			this.urlTapped?.Invoke(this, url);
		}

		private void OnPageLoaded()
		{
			this.pageLoaded?.Invoke(this, System.EventArgs.Empty);
		}

		private void Init()
		{
			// The client is attached from queued main-thread work, not during construction.
			MainThread.BeginInvokeOnMainThread(this.SetUpWebViewClient);
		}

		private void SetUpWebViewClient()
		{
			this.webViewClient = new WeakWebViewClient(this);
			this.SetWebViewClient(this.webViewClient);
			this.Settings.DomStorageEnabled = true; // some Html action breaks without this
		}

		private class WeakWebViewClient : WebViewClient
		{
			/// <summary>
			/// Does not keep the view alive; once the view is collected, tap and load notifications
			/// are dropped.
			/// </summary>
			private readonly WeakReference<DynamicSizedWebView> weakReference;

			public WeakWebViewClient(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
			{
				// Built with no target, so nothing is forwarded.
				weakReference = new WeakReference<DynamicSizedWebView>(null);
			}

			public WeakWebViewClient(DynamicSizedWebView refToBindObject)
			{
				this.weakReference = new WeakReference<DynamicSizedWebView>(refToBindObject);
			}

			public override async void OnPageFinished(WebView? view, string? url)
			{
                try
                {
                    if (view != null)
                    {
                        var layoutParameters = view.LayoutParameters;
                        if (layoutParameters != null)
                        {
                            // This is required to allow the web view to resize itself
                            // after existing content is replaced
                            layoutParameters.Height = 0;
                            view.LayoutParameters = layoutParameters;
                        }

                        // delay to only resize once the content is fully loaded. Even though the webview may have finished loading,
                        // the content may still not be ready.
                        await Task.Delay(100);
                        // Calls the interface registered as Resize. PageLoaded is raised right
                        // after this call, which may be before the new height has been applied.
                        view.LoadUrl("javascript:window.Resize.resize(document.body.scrollHeight)");

                        this.InvokeOnPageLoaded();
                        base.OnPageFinished(view, url);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
            }

			/// <summary>
			/// Cancels every navigation and reports its URL, which may be null, through UrlTapped,
			/// so links never open inside this view.
			/// </summary>
			public override bool ShouldOverrideUrlLoading(WebView? view, IWebResourceRequest? request)
			{
				var urlNewString = request?.Url?.ToString();

				this.UrlTapped(urlNewString);

				return true;
			}

			private void UrlTapped(string? url)
			{
				if (this.weakReference.TryGetTarget(out DynamicSizedWebView? target))
				{
					target.OnUrlTapped(url);
				}
			}

			private void InvokeOnPageLoaded()
			{
				if (this.weakReference.TryGetTarget(out DynamicSizedWebView? target))
				{
					target.OnPageLoaded();
				}
			}
		}
	}
}
