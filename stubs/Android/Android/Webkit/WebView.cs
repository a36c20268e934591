// Stand-in for Android.Webkit: a WebView that loads pages with HttpClient (following redirects, asking its
// WebViewClient about each new URL as a real one would), keeps the URL, title and page text; nothing is rendered.
// No script engine runs: of a page's scripts, only calls of the app's JavaScript interfaces with a string are made.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public partial interface IWebResourceRequest : Android.Runtime.IJavaObject
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        bool IsRedirect { get; }
        bool HasGesture { get; }
        string Method { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    internal sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url, bool redirect) { Url = Android.Net.Uri.Parse(url); IsRedirect = redirect; }
        public Android.Net.Uri Url { get; }
        public bool IsForMainFrame => true;
        public bool IsRedirect { get; }
        public bool HasGesture => false;
        public string Method => "GET";
        public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Timeout = -8,
        RedirectLoop = -9,
    }

    public partial class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(ClientError code, string description) { ErrorCode = code; Description = description; }
        public ClientError ErrorCode { get; }
        public string Description { get; }
        public Java.Lang.ICharSequence DescriptionFormatted => new Android.Text.SpannableString(Description);
    }

    public partial class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, System.IO.Stream data) { MimeType = mimeType; Encoding = encoding; Data = data; }
        public string MimeType { get; }
        public string Encoding { get; }
        public System.IO.Stream Data { get; }
        public int StatusCode { get; internal set; } = 200;
        public string ReasonPhrase { get; internal set; }
    }

    public partial class SslErrorHandler : Java.Lang.Object
    {
        public void Cancel() { }
        public void Proceed() { }
    }

    public enum CacheModes
    {
        Default = -1,
        Normal = 0,
        CacheElseNetwork = 1,
        NoCache = 2,
        CacheOnly = 3,
    }

    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2,
    }

    public partial class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; }
        public CacheModes CacheMode { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 14; Device) StandIn";
        public int TextZoom { get; set; } = 100;
        public void SetSupportZoom(bool support) { }
        public void SetLayoutAlgorithm(LayoutAlgorithm l) { }
        public void SetSupportMultipleWindows(bool support) { }

        public enum LayoutAlgorithm
        {
            Normal = 0,
            SingleColumn = 1,
            NarrowColumns = 2,
            TextAutosizing = 3,
        }
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        protected WebViewClient(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;
        public virtual void OnLoadResource(WebView view, string url) { }
        public virtual void DoUpdateVisitedHistory(WebView view, string url, bool isReload) { }
    }

    public partial class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient() { }
        protected WebChromeClient(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
        public virtual void OnReceivedTitle(WebView view, string title) { }
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
    }

    public partial class ConsoleMessage : Java.Lang.Object
    {
    }

    public partial interface IValueCallback : Android.Runtime.IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed partial class JavascriptInterfaceAttribute : Attribute
    {
    }

    public partial class CookieManager : Java.Lang.Object
    {
        private readonly Dictionary<string, List<string>> cookies = new Dictionary<string, List<string>>();

        public static CookieManager Instance { get; } = new CookieManager();

        public void SetAcceptCookie(bool accept) { }
        public void SetAcceptThirdPartyCookies(WebView webview, bool accept) { }
        /// <summary>
        /// Cookies are filed under the exact host and appended, so setting a name again adds a
        /// second entry, whereas Android replaces a cookie of the same name, domain and path and
        /// also matches parent domains when reading.
        /// </summary>
        public void SetCookie(string url, string value) { lock (cookies) { if (!cookies.TryGetValue(Host(url), out var l)) cookies[Host(url)] = l = new List<string>(); l.Add(value); } }
        public string GetCookie(string url) { lock (cookies) return cookies.TryGetValue(Host(url), out var l) ? string.Join("; ", l) : null; }
        /// <summary>
        /// The callback runs at once with true, whereas Android calls it later with whether any
        /// cookie was removed.
        /// </summary>
        public void RemoveAllCookies(IValueCallback callback) { lock (cookies) cookies.Clear(); callback?.OnReceiveValue(true); }
        public void RemoveSessionCookies(IValueCallback callback) => RemoveAllCookies(callback);
        public void RemoveAllCookie() => RemoveAllCookies(null);
        public void Flush() { }
        public bool HasCookies => cookies.Count > 0;

        private static string Host(string url) => Android.Net.Uri.Parse(url)?.Host ?? url;
    }

    public partial class WebView : Android.Widget.AbsoluteLayout
    {
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };
        private readonly List<string> history = new List<string>();
        private readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        private WebViewClient client = new WebViewClient();
        private WebChromeClient chrome;
        private int loadId;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected WebView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string OriginalUrl { get; private set; }
        public string Title { get; private set; }

        /// <summary>The loaded page's text (tags stripped).</summary>
        public string PageText { get; private set; }

        /// <summary>The loaded page's HTML.</summary>
        public string Html { get; private set; }

        public int Progress { get; private set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; }
        public virtual OverScrollMode OverScrollMode { get; set; }
        public WebViewClient WebViewClient => client;
        public WebChromeClient WebChromeClient => chrome;
        public bool CanGoBack() => history.Count > 1;
        public bool CanGoForward() => false;

        public static void SetWebContentsDebuggingEnabled(bool enabled) { }

        public void SetWebViewClient(WebViewClient value) => client = value ?? new WebViewClient();
        public void SetWebChromeClient(WebChromeClient value) => chrome = value;
        public void AddJavascriptInterface(Java.Lang.Object @object, string name) => interfaces[name] = @object;
        public void RemoveJavascriptInterface(string name) => interfaces.Remove(name);
        /// <summary>
        /// The script is not run and the callback gets null, whereas Android runs it and passes the
        /// result as a JSON string.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Post(() => resultCallback?.OnReceiveValue(null));
        // A javascript: URL runs in the page shown and loads nothing; no script runs here.
        public void LoadUrl(string url) { if (url?.StartsWith("javascript:") != true) Load(url, null); }
        /// <summary>
        /// The extra headers are dropped, whereas Android sends them with the request.
        /// </summary>
        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders) => LoadUrl(url);
        public void PostUrl(string url, byte[] postData) => Load(url, postData);
        public void Reload() { if (Url != null) Load(Url, null); }
        public void StopLoading() => loadId++;
        /// <summary>
        /// No forward entry is kept: the current and previous entries are removed, and the previous
        /// page is fetched again and added back once it finishes, whereas Android moves back in its
        /// list and allows GoForward.
        /// </summary>
        public void GoBack()
        {
            if (history.Count < 2) return;
            history.RemoveAt(history.Count - 1);
            var previous = history[history.Count - 1];
            history.RemoveAt(history.Count - 1);
            Load(previous, null);
        }

        public void ClearHistory() => history.Clear();
        public void ClearCache(bool includeDiskFiles) { }
        public void ClearFormData() { }
        public void ClearSslPreferences() { }
        public void OnPause() { }
        public void OnResume() { }
        public void Destroy() => loadId++;
        /// <summary>
        /// Both methods return null and store nothing, whereas Android saves the back-forward list
        /// in the bundle and returns it.
        /// </summary>
        public WebBackForwardList SaveState(Android.OS.Bundle outState) => null;
        public WebBackForwardList RestoreState(Android.OS.Bundle inState) => null;

        public void LoadData(string data, string mimeType, string encoding) => LoadDataWithBaseURL(null, data, mimeType, encoding, null);

        /// <summary>
        /// mimeType, encoding and historyUrl are ignored: the data is parsed as HTML, and the shown
        /// URL goes into history.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            int id = ++loadId;
            Url = baseUrl ?? "about:blank";
            Post(() =>
            {
                if (id != loadId) return;
                client.OnPageStarted(this, Url, null);
                Finish(id, Url, data);
            });
        }

        private void Load(string url, byte[] postData)
        {
            int id = ++loadId;
            OriginalUrl = url;
            Interlocked.Increment(ref Android.OS.Looper.PendingOperations);
            Post(() =>
            {
                Url = url;
                client.OnPageStarted(this, url, null);
                Task.Run(() => Fetch(id, url, postData)).ContinueWith(_ => Interlocked.Decrement(ref Android.OS.Looper.PendingOperations));
            });
        }

        private async Task Fetch(int id, string url, byte[] postData)
        {
            try
            {
                for (int hop = 0; hop < 20; hop++)
                {
                    // Only the first hop is a POST, whereas Android resends the body on 307 and
                    // 308 redirects.
                    using var message = new HttpRequestMessage(postData != null && hop == 0 ? HttpMethod.Post : HttpMethod.Get, url);
                    if (postData != null && hop == 0)
                    {
                        // As Android's postUrl: the data goes as a form.
                        message.Content = new ByteArrayContent(postData);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }

                    var cookie = CookieManager.Instance.GetCookie(url);
                    if (cookie != null) message.Headers.TryAddWithoutValidation("Cookie", cookie);
                    using var response = await Http.SendAsync(message).ConfigureAwait(false);
                    // Only each cookie's name=value pair is kept, under the host of this hop, and
                    // attributes such as Domain, Path and Expires are dropped.
                    if (response.Headers.TryGetValues("Set-Cookie", out var set)) foreach (var c in set) CookieManager.Instance.SetCookie(url, c.Split(';')[0]);
                    var location = response.Headers.Location;
                    if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && location != null)
                    {
                        var next = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location).ToString();
                        bool overridden = false;
                        Android.OS.Looper.MainLooper.Invoke(() => overridden = id == loadId && client.ShouldOverrideUrlLoading(this, new WebResourceRequest(next, true)));
                        if (overridden || id != loadId) return;
                        Android.OS.Looper.MainLooper.Invoke(() =>
                        {
                            if (id != loadId) return;
                            Url = next;
                            client.OnPageStarted(this, next, null);
                            chrome?.OnProgressChanged(this, 10);
                        });
                        if (id != loadId) return;
                        if (!next.StartsWith("http://") && !next.StartsWith("https://"))
                        {
                            Post(() => Fail(id, next, ClientError.Unknown, "net::ERR_UNKNOWN_URL_SCHEME"));
                            return;
                        }

                        url = next;
                        continue;
                    }

                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var status = (int)response.StatusCode;
                    var reason = response.ReasonPhrase;
                    var final = url;
                    Post(() =>
                    {
                        if (id != loadId) return;
                        // The error response carries no body or headers, unlike Android's.
                        if (status >= 400) client.OnReceivedHttpError(this, new WebResourceRequest(final, false), new WebResourceResponse("text/html", "utf-8", null) { StatusCode = status, ReasonPhrase = reason });
                        Finish(id, final, body);
                    });
                    return;
                }

                Post(() => Fail(id, url, ClientError.RedirectLoop, "net::ERR_TOO_MANY_REDIRECTS"));
            }
            catch (Exception e)
            {
                // Any failure, such as a DNS, timeout or certificate error, is reported as
                // Connect, whereas Android uses HostLookup or Timeout for those and calls
                // OnReceivedSslError for certificate errors.
                Post(() => Fail(id, url, ClientError.Connect, e.Message));
            }
        }

        private void Fail(int id, string url, ClientError code, string description)
        {
            if (id != loadId) return;
            client.OnReceivedError(this, new WebResourceRequest(url, false), new WebResourceError(code, description));
            client.OnPageFinished(this, url);
        }

        private void Finish(int id, string url, string html)
        {
            if (id != loadId) return;
            Url = url;
            history.Add(url);
            Html = html;
            var title = Regex.Match(html ?? string.Empty, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Title = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : url;
            PageText = Android.Text.Html.FromHtml(Regex.Replace(html ?? string.Empty, "<(script|style|head)[^>]*>.*?</\\1>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline)).ToString();
            Progress = 100;
            chrome?.OnReceivedTitle(this, Title);
            chrome?.OnProgressChanged(this, 100);
            if (Settings.JavaScriptEnabled) CallInterfaces(html);
            client.OnPageFinished(this, url);
        }

        /// <summary>
        /// Makes the page's calls of an added JavaScript interface, <c>name.method("text");</c> in a script (the
        /// string as a JSON/JavaScript literal in double quotes), as Android does: the object's [JavascriptInterface]
        /// method of that (exported) name, on a thread of the web view's, in the page's order.
        /// </summary>
        private void CallInterfaces(string html)
        {
            var calls = new List<(Java.Lang.Object Target, MethodInfo Method, string Argument)>();
            foreach (Match script in Regex.Matches(html ?? string.Empty, "<script[^>]*>(.*?)</script>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                foreach (Match call in Regex.Matches(script.Groups[1].Value, "(\\w+)\\.(\\w+)\\(\\s*(\"(?:[^\"\\\\]|\\\\.)*\")\\s*\\)"))
                {
                    if (!interfaces.TryGetValue(call.Groups[1].Value, out var target)) continue;
                    var method = target.GetType().GetMethods().FirstOrDefault(m => m.IsDefined(typeof(JavascriptInterfaceAttribute))
                        && (m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? m.Name) == call.Groups[2].Value);
                    if (method != null) calls.Add((target, method, System.Text.Json.JsonSerializer.Deserialize<string>(call.Groups[3].Value)));
                }
            }

            if (calls.Count == 0) return;
            Interlocked.Increment(ref Android.OS.Looper.PendingOperations);
            Task.Run(() =>
            {
                foreach (var (target, method, argument) in calls)
                {
                    // As in a page: the method's exception is the script's error, written to the console.
                    try { method.Invoke(target, new object[] { argument }); }
                    catch (TargetInvocationException e) { Android.App.ActivityThread.Output?.Invoke("web console: Uncaught Error: " + e.InnerException?.Message); }
                }
            }).ContinueWith(_ => Interlocked.Decrement(ref Android.OS.Looper.PendingOperations));
        }
    }

    public partial class WebBackForwardList : Java.Lang.Object
    {
    }

    public static partial class URLUtil
    {
        /// <summary>
        /// Any absolute URI passes here, whereas Android accepts only its known scheme prefixes
        /// such as http, https, file and content.
        /// </summary>
        public static bool IsValidUrl(string url) => Uri.TryCreate(url, UriKind.Absolute, out _);
        public static bool IsNetworkUrl(string url) => url != null && (url.StartsWith("http://") || url.StartsWith("https://"));
        public static bool IsHttpsUrl(string url) => url != null && url.StartsWith("https://");
        /// <summary>
        /// contentDisposition and mimeType are ignored and a relative URL throws, whereas Android
        /// uses them to pick the name and extension and falls back to a default name.
        /// </summary>
        public static string GuessFileName(string url, string contentDisposition, string mimeType) => System.IO.Path.GetFileName(new Uri(url).AbsolutePath);
    }
}

namespace Android.Net.Http
{
    public partial class SslError : Java.Lang.Object
    {
        public string Url { get; internal set; }
        public int PrimaryError { get; internal set; }
    }
}

namespace Android.Views
{
    public enum OverScrollMode
    {
        Always = 0,
        IfContentScrolls = 1,
        Never = 2,
    }
}

namespace Android.Widget
{
    public partial class AbsoluteLayout : Android.Views.ViewGroup
    {
        public AbsoluteLayout(Android.Content.Context context) : base(context) { }
        public AbsoluteLayout(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public AbsoluteLayout(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AbsoluteLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
