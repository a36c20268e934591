using System;
using System.Net;
using WeakEvent;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Java.Interop;
using JetBrains.Annotations;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
	[Register("bravavel/mobile/mybupa/droid/views/payments/directdebit/CreditCardWebView")]
	public class CreditCardWebView : WebView
	{
		private const string JsInterfaceName = "android";

		private readonly WeakEventSource<string> loadEventSource = new WeakEventSource<string>();
		private readonly WeakEventSource<string> returnTokenEventSource = new WeakEventSource<string>();

		private Uri subscriptionUrl;
		private ConstraintLayout containerView;
		private ProgressBar progress;
		private TextView errorView;
		private JsBridge jsInteropBridge;

		public event EventHandler<string> TokenReceived
		{
			add => this.returnTokenEventSource.Subscribe(value);
			remove => this.returnTokenEventSource.Unsubscribe(value);
		}

		public event EventHandler<string> ErrorReceived
		{
			add => this.loadEventSource.Subscribe(value);
			remove => this.loadEventSource.Unsubscribe(value);
		}

		public Uri SubscriptionUrl
		{
			get => this.subscriptionUrl;
			set
			{
				if (this.subscriptionUrl == value) return;
				this.subscriptionUrl = value;
				StopLoading();
				if (string.IsNullOrEmpty(value?.ToString()))
				{
					SetProgressIndicatorVisibility(false);
					return;
				}

				using var handler = new Android.OS.Handler(Android.OS.Looper.MainLooper);
				handler.Post(() =>
				{
					SetWebViewClient(new WeakWebViewClient(this));
					Settings.JavaScriptEnabled = true;
					ClearCache(true);
					RemoveJavascriptInterface("JsInteropBridge");
					if (this.jsInteropBridge == null)
					{
						this.jsInteropBridge = new JsBridge();
						this.jsInteropBridge.TokenSubmitted += Interop_ReceiveTokenEvent;
						this.jsInteropBridge.ErrorSubmitted += Interop_ReceiveTokenErrorEvent;
					}

					AddJavascriptInterface(this.jsInteropBridge, "JsInteropBridge");
					LoadUrl(this.subscriptionUrl.AbsoluteUri);
				});
			}
		}

		public CreditCardWebView(IntPtr ptr, JniHandleOwnership handle) : base(ptr, handle) => Initialize();
		public CreditCardWebView(Context context) : this(context, null) { }
		public CreditCardWebView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public CreditCardWebView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
		public CreditCardWebView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) => Initialize();

		protected override void Dispose(bool disposing)
		{
			if (this.jsInteropBridge != null)
			{
				this.jsInteropBridge.TokenSubmitted -= Interop_ReceiveTokenEvent;
				this.jsInteropBridge.ErrorSubmitted -= Interop_ReceiveTokenErrorEvent;
				this.jsInteropBridge.Dispose();
			}
			this.jsInteropBridge = null;
			
			if (this.containerView !=null)
			{
				this.containerView.Dispose();
			}
			this.containerView = null;

			if (this.progress != null)
			{
				this.progress.ClearAnimation();
			}

			if (this.progress != null)
			{ 
				this.progress.Dispose();
			}
			this.progress = null;

			if (this.errorView != null)
			{ 
				this.errorView.Dispose();
			}
			this.errorView = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		private void Initialize()
		{
#if DEBUG
			SetWebContentsDebuggingEnabled(true);
#endif

			// Sets the rendering type to LayerType.Software - (SOFTWARE) Software rendering.
			SetLayerType(LayerType.Software, null);
			if (Context == null)
			{
				return;
			}

			this.containerView = new ConstraintLayout(Context)
			{
				Id = GenerateViewId(),
				Background = Context.GetDrawable(Resource.Drawable.webview_background)
			};

			this.progress = new ProgressBar(Context)
			{
				Id = GenerateViewId(),
				Indeterminate = true
			};

			this.errorView = new TextView(Context)
			{
				Id = GenerateViewId(),
				Text = Context.GetString(Resource.String.generic_error_text_message),
				TextAlignment = TextAlignment.Center
			};

			Post(() =>
			{
				int progressSize = (int)DensityExtensions.ToPixels(80f);
				var progressLayoutParams = new FrameLayout.LayoutParams(progressSize, progressSize);
				var errorLayoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
				this.containerView.AddView(this.progress, progressLayoutParams);
				this.containerView.AddView(this.errorView, errorLayoutParams);
				AddView(this.containerView, new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent));

				var guideline = new Guideline(Context)
				{
					Id = GenerateViewId()
				};

				var guideLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
					ViewGroup.LayoutParams.WrapContent){Orientation = LinearLayout.Horizontal};
				this.containerView.AddView(guideline, guideLayoutParams);

				var constraintLayoutConstraint = new ConstraintSet();
				constraintLayoutConstraint.Clone(this.containerView);

				constraintLayoutConstraint.SetGuidelinePercent(guideline.Id, 0.5f);
				constraintLayoutConstraint.Connect(this.progress.Id, ConstraintSet.Start, this.containerView.Id, ConstraintSet.Start);
				constraintLayoutConstraint.Connect(this.progress.Id, ConstraintSet.End, this.containerView.Id, ConstraintSet.End);
				constraintLayoutConstraint.Connect(this.progress.Id, ConstraintSet.Bottom, guideline.Id, ConstraintSet.Top);
				constraintLayoutConstraint.Connect(this.errorView.Id, ConstraintSet.Start, this.containerView.Id, ConstraintSet.Start);
				constraintLayoutConstraint.Connect(this.errorView.Id, ConstraintSet.End, this.containerView.Id, ConstraintSet.End);
				constraintLayoutConstraint.Connect(this.errorView.Id, ConstraintSet.Top, this.progress.Id, ConstraintSet.Bottom);
				constraintLayoutConstraint.ApplyTo(this.containerView);

				this.containerView.Invalidate();
			});
		}

		private void SetProgressIndicatorVisibility(bool show)
		{
			if (this.containerView == null)
			{
				return;
			}
			this.containerView.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
		}

		private void HandleLoadError(string errorMessage)
		{
			LoadUrl(ErrorUrls.CreditCardWebView);
			this.loadEventSource?.Raise(this, errorMessage);
		}

		private void Interop_ReceiveTokenErrorEvent(object sender, string token)
		{
			this.loadEventSource?.Raise(this, token);
		}

		private void Interop_ReceiveTokenEvent(object sender, string token)
		{
			this.returnTokenEventSource?.Raise(this, token);
		}

		/// <summary>
		/// Custom <see cref="WebViewClient"/>.
		/// </summary>
		private class WeakWebViewClient : WebViewClient
		{
			private readonly WeakReference<CreditCardWebView> creditCardWebViewWeakReference;

			public WeakWebViewClient(CreditCardWebView creditCardWebView) =>
				this.creditCardWebViewWeakReference = new WeakReference<CreditCardWebView>(creditCardWebView);

			public WeakWebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			public override void OnPageFinished(WebView view, string url)
			{
				if (this.creditCardWebViewWeakReference.TryGetTarget(out var webViewTarget))
				{
					webViewTarget.SetProgressIndicatorVisibility(false);
				}
			}

			public override void OnPageStarted(WebView view, string url, Bitmap favicon)
			{
				base.OnPageStarted(view, url, favicon);
				if (this.creditCardWebViewWeakReference.TryGetTarget(out var webViewTarget))
				{
					webViewTarget.SetProgressIndicatorVisibility(true);
				}
			}

			public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
			{
				if (request == null || !request.IsForMainFrame) return;
				if (HttpStatusCodeExtensions.IsSuccessStatusCode((HttpStatusCode)errorResponse.StatusCode) || string.IsNullOrEmpty(errorResponse.ReasonPhrase)) return;

				var errorInformation = $"{errorResponse.ReasonPhrase} - Url: {request.Url}";
				HandleLoadError(errorInformation);
			}
            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
			{
				if (request == null || !request.IsForMainFrame) return;
                var errorInformation = $"Error Description: {error?.Description} - Url: {request.Url}";
				HandleLoadError(errorInformation);
			}
            
			private void HandleLoadError(string errorInformation)
			{
				if (this.creditCardWebViewWeakReference.TryGetTarget(out var webViewTarget))
				{
					webViewTarget.HandleLoadError(errorInformation);
				}
			}
		}

		/// <summary>
		/// Receives the card token and errors sent by the page script.
		/// </summary>
		private class JsBridge : Java.Lang.Object
		{
			public JsBridge()
			{
			}

			public JsBridge(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			public event EventHandler<string> TokenSubmitted;

			public event EventHandler<string> ErrorSubmitted;

			[Export("submitToAndroid")]
			[JavascriptInterface]
			public void ReceiveToken(string token) => this.TokenSubmitted?.Invoke(this, token);

			[JavascriptInterface]
			[Export("errorReceived")]
			public void ReceiveError(string errorMessage) => this.ErrorSubmitted?.Invoke(this, errorMessage);
		}
	}
}
