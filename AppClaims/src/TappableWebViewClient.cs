/*
 * Web view client that reports each URL passed to ShouldOverrideUrlLoading through the UrlTapped
 * event and cancels that navigation, so the link does not load inside the view. Handlers are added
 * and removed without locks.
 */
using System;
using Android.Webkit;

namespace App.Claims
{
    public class TappableWebViewClient : WebViewClient
    {
        public TappableWebViewClient()
        {
        }

        public TappableWebViewClient(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        private EventHandler<string> urlTappedHandler;

        public event EventHandler<string> UrlTapped
        {
            add
            {
                EventHandler<string> snapshot;
                EventHandler<string> handler = urlTappedHandler;
                // Compare-and-swap loop: the combined delegate is stored only if no other thread
                // has changed the field since it was read; otherwise the loop retries with the
                // fresh value.
                do
                {
                    snapshot = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref urlTappedHandler, snapshot + value, handler);
                } while (handler != snapshot);
            }

            remove
            {
                EventHandler<string> snapshot;
                EventHandler<string> handler = urlTappedHandler;
                do
                {
                    snapshot = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref urlTappedHandler, snapshot - value, handler);
                } while (handler != snapshot);
            }
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            // Reads the field once, so a concurrent unsubscribe cannot set it to null between the
            // check and the call.
            var urlTapped = urlTappedHandler;
            urlTapped?.Invoke(this, request.Url.ToString());

            // Returning true tells the WebView the app has handled the URL, so the WebView does
            // not load it.
            return true;
        }
    }
}
