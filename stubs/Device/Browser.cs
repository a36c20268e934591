// Stand-in for the device's web browser: a tab the app opens follows GETs and redirects (with cookies) until its
// URL reaches an app link, which goes back to the app as an intent. A page it stops at is the screen: each visible
// input of its forms is a view named by the input's name, each submit button a view named by its name or id (else
// `submit`); tapping one submits its form with the hidden fields. Back closes the tab and the app comes back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Android.App;
using Android.Content;

namespace Device
{
    internal static class Browser
    {
        private static HttpClient client;
        private static int tab;
        private static int busy;
        private static string url;
        private static IDocument page;

        public static bool IsBusy => Volatile.Read(ref busy) != 0;

        /// <summary>Opens a tab over the app (on the main thread): the app's top activity then pauses and stops.</summary>
        public static void Open(string address)
        {
            Close();
            client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer(), UseCookies = true }) { Timeout = TimeSpan.FromSeconds(30) };
            ActivityThread.Post(ActivityThread.Leave);
            Console.WriteLine("browser: " + address);
            Go(new HttpRequestMessage(HttpMethod.Get, address));
        }

        /// <summary>Runs a command while a tab is the screen; false for those that go to the app (open, ...).</summary>
        public static bool Run(string command, string rest)
        {
            if (client == null) return false;
            switch (command)
            {
                case "screen":
                    Print();
                    return true;
                case "back":
                    Close();
                    Console.WriteLine("browser: closed");
                    ActivityThread.Return();
                    return true;
                case "tap":
                    if (Find(rest) is var tapped && tapped.Form == null) return true;
                    if (tapped.Element is IHtmlInputElement { Type: not "submit" } || tapped.Element is IHtmlTextAreaElement) Console.WriteLine("note: view '" + rest + "' has no click listener");
                    else Submit(tapped.Form, tapped.Element);
                    return true;
                case "type":
                {
                    var p = rest.Split(' ', 2);
                    var text = p.Length > 1 ? p[1] : string.Empty;
                    var (_, element) = Find(p[0]);
                    if (element is IHtmlInputElement { Type: not "submit" } input) input.Value = text;
                    else if (element is IHtmlTextAreaElement area) area.Value = text;
                    else if (element != null) Console.WriteLine("error: view '" + p[0] + "' takes no text");
                    return true;
                }

                case "item":
                    Console.WriteLine("error: no view '" + rest.Split(' ')[0] + "' on screen");
                    return true;
                default:
                    return false;
            }
        }

        private static void Close()
        {
            client?.Dispose();
            client = null;
            page = null;
            url = null;
            tab++;
        }

        private static void Print()
        {
            Console.WriteLine("browser: " + url + (page == null ? " (loading)" : string.IsNullOrEmpty(page.Title) ? string.Empty : " \"" + page.Title + "\""));
            if (page == null) return;
            var text = Regex.Replace(string.Join(" ", page.Body?.Descendants<IText>().Where(t => t.ParentElement is not IHtmlTextAreaElement and not IHtmlScriptElement and not IHtmlStyleElement).Select(t => t.Data) ?? Enumerable.Empty<string>()), "\\s+", " ").Trim();
            if (text.Length > 0) Console.WriteLine("  text \"" + text + "\"");
            Console.WriteLine("views:");
            foreach (var (name, _, element) in Views())
            {
                var line = "  " + name + " " + (element is IHtmlInputElement i ? (i.Type == "submit" ? "button" : i.Type) : element is IHtmlButtonElement ? "button" : "textarea");
                var value = element is IHtmlButtonElement b ? b.TextContent.Trim() : element is IHtmlInputElement input ? input.Value : ((IHtmlTextAreaElement)element).Value;
                Console.WriteLine(line + (string.IsNullOrEmpty(value) ? string.Empty : " \"" + value + "\""));
            }
        }

        private static IEnumerable<(string Id, IHtmlFormElement Form, IElement Element)> Views() => Fields(page);

        /// <summary>The visible inputs and submit buttons of a page's forms, by view id.</summary>
        internal static IEnumerable<(string Id, IHtmlFormElement Form, IElement Element)> Fields(IDocument page)
        {
            foreach (var form in page?.Forms ?? Enumerable.Empty<IHtmlFormElement>())
            {
                foreach (var element in form.Elements)
                {
                    // Checkboxes, radio buttons, selects, file inputs and plain buttons are no
                    // views here, so they cannot be tapped or changed as in a real browser.
                    if (element is IHtmlButtonElement { Type: "submit" } || element is IHtmlInputElement { Type: "submit" })
                    {
                        yield return (NonEmpty(element.GetAttribute("name")) ?? NonEmpty(element.Id) ?? "submit", form, element);
                    }
                    else if ((element is IHtmlInputElement input && !new[] { "hidden", "button", "reset", "image", "checkbox", "radio", "file" }.Contains(input.Type)) || element is IHtmlTextAreaElement)
                    {
                        yield return (element.GetAttribute("name"), form, element);
                    }
                }
            }
        }

        private static string NonEmpty(string s) => string.IsNullOrEmpty(s) ? null : s;

        private static (IHtmlFormElement Form, IElement Element) Find(string id)
        {
            foreach (var view in Views())
            {
                if (view.Id == id) return (view.Form, view.Element);
            }

            Console.WriteLine("error: no view '" + id + "' on screen");
            return (null, null);
        }

        /// <summary>Sends the form as its method says (GET: in the query, POST: form-urlencoded), hidden fields included.</summary>
        private static void Submit(IHtmlFormElement form, IElement button)
        {
            var submission = form.GetSubmission((IHtmlElement)button);
            var post = submission.Method == AngleSharp.Io.HttpMethod.Post;
            var request = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, submission.Target.Href);
            if (post)
            {
                request.Content = new StreamContent(submission.Body);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", submission.MimeType);
            }

            Go(request);
        }

        private static void Go(HttpRequestMessage request)
        {
            int id = ++tab;
            var http = client;
            url = request.RequestUri.ToString();
            page = null;
            Interlocked.Increment(ref busy);
            Task.Run(() => Follow(id, http, request)).ContinueWith(_ => Interlocked.Decrement(ref busy));
        }

        /// <summary>Follows redirects until an app link (back to the app as an intent) or a page (shown).</summary>
        private static async Task Follow(int id, HttpClient http, HttpRequestMessage request)
        {
            try
            {
                for (int hop = 0; hop < 20; hop++)
                {
                    var address = request.RequestUri.ToString();
                    using var response = await http.SendAsync(request).ConfigureAwait(false);
                    request.Dispose();
                    var location = response.Headers.Location;
                    // A 3xx without a Location header counts as a page too. Any body is read as
                    // HTML whatever its content type, and a refresh header or meta refresh is not
                    // followed, whereas a real browser would show other content as such and follow
                    // the refresh.
                    if ((int)response.StatusCode < 300 || (int)response.StatusCode >= 400 || location == null)
                    {
                        Console.WriteLine("browser: " + address + " shows a page (" + (int)response.StatusCode + ")");
                        await Show(id, address, await response.Content.ReadAsStringAsync().ConfigureAwait(false)).ConfigureAwait(false);
                        return;
                    }

                    var next = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(address), location).ToString();
                    var link = new Intent(Intent.ActionView, Android.Net.Uri.Parse(next)).AddCategory(Intent.CategoryBrowsable);
                    if (!next.StartsWith("http://") && !next.StartsWith("https://") || ActivityThread.FindActivity(link) != null)
                    {
                        Console.WriteLine("browser: back to the app with " + next);
                        ActivityThread.Post(() =>
                        {
                            if (id != tab) return;
                            Close();
                            ActivityThread.Deliver(link);
                        });
                        return;
                    }

                    request = new HttpRequestMessage(HttpMethod.Get, next);
                }

                Console.WriteLine("error: browser: too many redirects");
                await Show(id, request.RequestUri.ToString(), "<p>Too many redirects</p>").ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: browser: " + e.Message);
                await Show(id, request.RequestUri.ToString(), "<p>" + WebUtility.HtmlEncode(e.Message) + "</p>").ConfigureAwait(false);
            }
        }

        private static async Task Show(int id, string address, string html)
        {
            // Only the page's text is parsed here: this default context runs no script and fetches
            // no linked stylesheet, image or frame, unlike a real browser, so a page that builds
            // its form or moves on by script stays as the server sent it.
            var document = await BrowsingContext.New().OpenAsync(r => r.Content(html).Address(address)).ConfigureAwait(false);
            ActivityThread.Post(() =>
            {
                if (id != tab) return;
                url = address;
                page = document;
            });
        }
    }
}
