/*
 * Tracks the load lifecycle of a HealthShareWebView and reports it back through the view's private
 * helpers. OnPageStarted shows the loading overlay and clears the error flag. The two error
 * callbacks set that flag and trigger the view's error event. OnPageFinished hides the overlay and
 * raises the loaded event only while the flag is still clear. Navigation requests go to the view's
 * filter. The view is held weakly, so once it has been collected the callbacks no longer reach it
 * and fall back to default behaviour.
 */
using System;
using System.Net;
using Android.Graphics;
using Android.Runtime;
using Android.Webkit;

namespace App.Claims
{
    public partial class HealthShareWebView
    {
        private class PageLoadClient : WebViewClient
        {
            /// <summary>
            /// Null when the runtime wrapping constructor was used; every callback then skips the
            /// view.
            /// </summary>
            private readonly WeakReference<HealthShareWebView> weakReference;
            /// <summary>
            /// Address last reported through PageFinished, so a later finish for the same address
            /// is not reported again. Each non-empty Source change makes a new client, so this
            /// starts null for each source.
            /// </summary>
            private string lastNavigationUrl;

            /// <summary>
            /// Cleared by SetLoadError and set again at each OnPageStarted, so an error only
            /// suppresses the finish of the load it happened in.
            /// </summary>
            private bool isNavigatingToNewUrlSucessfully = true;
            public PageLoadClient(HealthShareWebView healthShareWebView)
            {
                this.weakReference = new WeakReference<HealthShareWebView>(healthShareWebView);
            }

            /// <summary>
            /// Used by the Android runtime to wrap an existing Java object; weakReference stays
            /// null.
            /// </summary>
            public PageLoadClient(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Always hides the overlay, then raises PageFinished only if three things hold: no
            /// error arrived since the last start, the address differs from the last reported one,
            /// and the address is not about:blank. Example: a failed load sets the error flag and
            /// the view then loads about:blank. That load's start resets the flag, and the blank
            /// check drops its finish, so no PageFinished follows an error.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                if (weakReference != null)
                {
                    if (weakReference.TryGetTarget(out HealthShareWebView healthShareWebView))
                    {
                        healthShareWebView.ShowErrorOverlay(false);
                        if (isNavigatingToNewUrlSucessfully)
                        {
                            if (url != lastNavigationUrl)
                            {
                                if (url != BLANK_URI)
                                {
                                    lastNavigationUrl = url;
                                    healthShareWebView.RaiseWebviewLoaded();
                                }
                            }
                        }
                    }
                }
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                // Reset before anything else so each new load starts as successful; the overlay
                // shown below stays until OnPageFinished hides it.
                isNavigatingToNewUrlSucessfully = true;
                base.OnPageStarted(view, url, favicon);
                if (weakReference != null)
                {
                    if (weakReference.TryGetTarget(out HealthShareWebView healthShareWebView))
                    {
                        healthShareWebView.ShowErrorOverlay(true);
                    }
                }
            }

            /// <summary>
            /// Returns the filter's answer when it gives one, where true stops the WebView from
            /// loading the request; otherwise the default decision applies.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                if (weakReference != null)
                {
                    if (weakReference.TryGetTarget(out HealthShareWebView healthShareWebView))
                    {
                        if (view != null && request != null && !string.IsNullOrEmpty(view.Url) && request.Url != null)
                        {
                            // The filter is only reached when both the current and requested
                            // addresses are present.
                            bool? overridingUrl = healthShareWebView.OnShouldOverrideUrlLoading(new Uri(view.Url), new Uri(request.Url.ToString() ?? string.Empty), request.IsForMainFrame);

                            if (overridingUrl.HasValue)
                            {
                                return overridingUrl.Value;
                            }
                        }
                    }
                }

                // With no filter, or when either argument or address is null, default handling applies.
                return base.ShouldOverrideUrlLoading(view, request);
            }

            public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
            {
                if (errorResponse != null)
                {
                    // Only errors of the main page with a non-empty reason phrase are reported,
                    // server error statuses included; subresource errors are ignored.
                    if (request != null && request.IsForMainFrame && !string.IsNullOrEmpty(errorResponse.ReasonPhrase))
                    {
                        SetLoadError(errorResponse.ReasonPhrase);
                    }
                }
            }

            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                // Raised for every failed request; only a failure of the main page is reported.
                if (request == null || request.IsForMainFrame)
                {
                    SetLoadError(error?.Description);
                }
            }

            /// <summary>
            /// Marks the current load as failed so its OnPageFinished raises nothing. It then lets
            /// the view switch to about:blank and raise ErrorRaised with the reason, which may be
            /// null.
            /// </summary>
            private void SetLoadError(string errorReason)
            {
                isNavigatingToNewUrlSucessfully = false;
                if (weakReference != null)
                {
                    if (weakReference.TryGetTarget(out HealthShareWebView healthShareWebView))
                    {
                        healthShareWebView.RaiseOnPageLoadingErrorEvent(errorReason);
                    }
                }
            }
        }
    }
}
