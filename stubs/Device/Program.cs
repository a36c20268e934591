// Stand-in for the Android device: reads the app's manifest, creates its Application and starts the launcher
// activity on one main thread, follows browser tabs the app opens (Browser.cs), and takes typed commands on stdin:
// screen, tap ID, type ID TEXT, item LIST-ID N (a list's item or a tab layout's tab), back, home, resume, wait, open URI,
// start KEY=VALUE ..., push KEY=VALUE ..., notification N, sdk, nfc HEX, quit.
using System;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Device
{
    public static class Program
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>The manifest's launcher activity, which <c>start</c> sends its intents to.</summary>
        private static Type launcher;

        /// <summary>The app's Firebase messaging service (the service whose intent filter takes MESSAGING_EVENT), which <c>push</c> delivers to.</summary>
        private static Type messagingService;

        /// <summary>How many of the JNI recorder's calls and of the error reports <c>sdk</c> has printed.</summary>
        private static int jniPrinted, reportsPrinted;

        // Loads the app as the host does and starts its launcher activity; the tests start it the same way.
        internal static Looper Start(string[] args)
        {
            var data = Path.Combine(Directory.GetCurrentDirectory(), ".device", "data");
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--data") data = Path.GetFullPath(args[++i]);
                else if (args[i] == "--server") Application.ServerUrl = args[++i];
            }

            // The device's time zone is its users' (Australia): .NET's local zone, which java.util and java.text
            // take as their default, as on Android.
            System.Environment.SetEnvironmentVariable("TZ", "Australia/Sydney");
            TimeZoneInfo.ClearCachedData();

            Directory.CreateDirectory(data);
            Application.DataDirectory = data;
            // The app's personal folders (.NET's $HOME and $HOME/Documents) lie in its data folder, as on Android.
            System.Environment.SetEnvironmentVariable("HOME", data);
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            if (Application.ServerUrl != null) PointAppAt(Application.ServerUrl.TrimEnd('/'), data);

            var root = FindRoot();
            var app = Assembly.Load("AppClaims");
            ResourceTable.Load(app, Path.Combine(root, "AppClaims", "Resources"));
            var (applicationType, launcherType) = ReadManifest(app, Path.Combine(root, "AppClaims", "Properties", "AndroidManifest.xml"));
            launcher = launcherType;
            messagingService = FindTypes(app).FirstOrDefault(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));

            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            var looper = Looper.StartMainThread(Crash);
            ActivityThread.Output = Console.WriteLine;
            ActivityThread.ExternalIntent = OpenExternally;
            ActivityThread.ExternalApp = ExternalApp;
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Crash(e.ExceptionObject as Exception ?? new Exception(e.ExceptionObject?.ToString()));
            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                Console.Error.WriteLine("unobserved task error: " + e.Exception);
                e.SetObserved();
            };
            var appError = looper.Invoke(() =>
            {
                ActivityThread.RegisterActivities(app);
                ActivityThread.CreateApplication(applicationType ?? typeof(Application));
            });
            if (appError != null) Crash(appError);
            var startError = looper.Invoke(() =>
            {
                if (launcherType == null)
                {
                    Console.WriteLine("error: no launcher activity found");
                    return;
                }

                var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetFlags(ActivityFlags.NewTask);
                intent.Component = new ComponentName(Application.Context, launcherType);
                ActivityThread.StartActivity(Application.Context, intent, -1, null);
            });
            if (startError != null) Crash(startError);
            WaitIdle(TimeSpan.FromSeconds(20));

            return looper;
        }

        public static int Main(string[] args)
        {
            Start(args);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!Execute(line)) return 0;
            }

            return 0;
        }

        /// <summary>Runs one typed command line; false for quit.</summary>
        internal static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var command = parts[0];
            var rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            if (command == "quit") return false;
            if (command == "wait")
            {
                Console.WriteLine(WaitIdle(TimeSpan.FromSeconds(30)) ? "idle" : "error: still busy after 30 s");
                return true;
            }

            var error = Looper.MainLooper.Invoke(() => Run(command, rest));
            // An exception out of the app's main-thread code is printed and the device goes on
            // taking commands, whereas on Android an uncaught exception on the main thread ends
            // the app's process.
            if (error != null) Crash(error);
            WaitIdle(TimeSpan.FromSeconds(2));
            return true;
        }

        // The app reads each configuration key first from its preferences store, then from its defaults:
        // the server's address goes in there, under the keys of the backend, the sign-in authority and the member website.
        private static void PointAppAt(string server, string data)
        {
            var path = Path.Combine(data, "shared_prefs", "garvarel.shared.preferences.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var prefs = File.Exists(path) ? System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(path)).AsObject() : new System.Text.Json.Nodes.JsonObject();
            prefs["BffApiBaseUrl"] = server;
            prefs["BlueKeyAuthority"] = server;
            prefs["AzureSearchUrl"] = server + "/search";
            prefs["DocumentStreamingUrl"] = server;
            prefs["MyBravavelWebBase"] = server + "/";
            File.WriteAllText(path, prefs.ToJsonString());
        }

        private static void Run(string command, string rest)
        {
            if (Browser.Run(command, rest)) return;
            if (RunInWebPage(command, rest)) return;
            switch (command)
            {
                case "screen":
                    PrintScreen();
                    break;
                case "tap":
                    // A tap here is a PerformClick call on the view found by id. Find only needs
                    // the view and every ancestor to be Visible, not on screen or uncovered,
                    // whereas a real touch goes to whatever view is drawn at that point.
                    if (Find(rest) is View view)
                    {
                        if (!view.Enabled) Console.WriteLine("error: view '" + rest + "' is disabled");
                        else if (view is AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout refresh && !view.HasOnClickListeners) refresh.PullToRefresh();
                        else if (!view.PerformClick() && !(!view.Clickable && Ancestors(view).FirstOrDefault(a => a.HasOnClickListeners) is View row && row.PerformClick()))
                        {
                            Console.WriteLine("note: view '" + rest + "' has no click listener");
                        }
                    }

                    break;
                case "type":
                {
                    var p = rest.Split(' ', 2);
                    if (Find(p[0]) is View v)
                    {
                        if (v is TextView text)
                        {
                            text.RequestFocus();
                            // The whole text is set in one step rather than key by key as on a
                            // device's keyboard, and no keyboard action such as Done follows it.
                            text.Text = p.Length > 1 ? p[1] : string.Empty;
                        }
                        else
                        {
                            Console.WriteLine("error: view '" + p[0] + "' takes no text");
                        }
                    }

                    break;
                }

                case "item":
                {
                    var p = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    if (p.Length < 2 || !int.TryParse(p[1], out var n))
                    {
                        Console.WriteLine("error: usage: item LIST-ID N");
                        break;
                    }

                    var list = Find(p[0]);
                    if (list is AndroidX.RecyclerView.Widget.RecyclerView recycler)
                    {
                        if (!recycler.ClickItem(n)) Console.WriteLine("error: list '" + p[0] + "' has no clickable item " + n);
                    }
                    else if (list is AdapterView adapterView)
                    {
                        if (n < 0 || n >= adapterView.Count) Console.WriteLine("error: list '" + p[0] + "' has no item " + n);
                        else adapterView.ClickItem(n);
                    }
                    else if (list is AutoCompleteTextView auto)
                    {
                        auto.ClickItem(n);
                    }
                    else if (list is Google.Android.Material.Tabs.TabLayout tabs)
                    {
                        // A tap on a tab selects it, which tells the listeners the app added.
                        if (tabs.GetTabAt(n) is { } tab) tab.Select();
                        else Console.WriteLine("error: tab layout '" + p[0] + "' has no tab " + n);
                    }
                    else if (list != null)
                    {
                        Console.WriteLine("error: view '" + p[0] + "' is not a list");
                    }

                    break;
                }

                case "back":
                    ActivityThread.Back();
                    break;
                case "home":
                    // The home key: the app goes to the background (its top activity pauses and stops).
                    ActivityThread.Leave();
                    break;
                case "resume":
                    // The app's task is brought back from the background.
                    ActivityThread.Return();
                    break;
                case "start":
                {
                    // As `am start --es KEY VALUE ...`: an intent with string extras to the launcher activity,
                    // started if none runs, else handed to its OnNewIntent.
                    var intent = new Intent();
                    // Only string extras can be given, where am start also takes other types, such
                    // as --ei for integers.
                    intent.Component = new ComponentName(Application.Context, launcher);
                    foreach (var pair in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var kv = pair.Split('=', 2);
                        if (kv.Length < 2)
                        {
                            Console.WriteLine("error: usage: start KEY=VALUE ...");
                            return;
                        }

                        intent.PutExtra(kv[0], kv[1]);
                    }

                    ActivityThread.Deliver(intent);
                    break;
                }

                case "push":
                {
                    // As a push message from the server: KEY=VALUE data pairs; gcm.notification.title/body make its
                    // notification block. Firebase hands it to the app's messaging service or, for a notification
                    // message while the app is in the background, shows it itself.
                    var pairs = new Dictionary<string, string>();
                    foreach (var pair in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)))
                    {
                        if (pair.Length < 2)
                        {
                            Console.WriteLine("error: usage: push KEY=VALUE ...");
                            return;
                        }

                        pairs[pair[0]] = pair[1];
                    }

                    if (messagingService == null) Console.WriteLine("error: the app has no messaging service");
                    else Firebase.Messaging.FirebaseMessagingService.Deliver(messagingService, launcher, Firebase.Messaging.RemoteMessage.FromPairs(pairs));
                    break;
                }

                case "notification":
                {
                    // A tap on the Nth notification that screen lists.
                    List<Notification> shown;
                    lock (ActivityThread.Notifications) shown = ActivityThread.Notifications.ToList();
                    if (!int.TryParse(rest, out var n) || n < 0 || n >= shown.Count) Console.WriteLine("error: no notification " + rest + " (" + shown.Count + " shown)");
                    else ActivityThread.Tap(shown[n]);
                    break;
                }

                case "sdk":
                    // What the app handed to outside SDKs since the last sdk command: the bindings' calls into the JVM
                    // stand-in (the JNI recorder) and the error reports sent to the crash service.
                    foreach (var call in Android.Runtime.JniCallLog.Entries.Skip(jniPrinted))
                    {
                        Console.WriteLine("jni: " + call.ClassName + "." + call.Method + " " + call.Signature + " (" + string.Join(", ", call.Arguments.Select(a => a == null ? "null" : a is string ? "\"" + a + "\"" : a.ToString())) + ")");
                        jniPrinted++;
                    }

                    foreach (var report in Microsoft.AppCenter.Crashes.Crashes.Reports.Skip(reportsPrinted))
                    {
                        Console.WriteLine("error report: " + report.Exception.GetType().Name + ": " + report.Exception.Message.Split('\n')[0]);
                        reportsPrinted++;
                    }

                    break;
                case "nfc":
                    Nfc.Command(rest);
                    break;
                case "open":
                    if (Android.Net.Uri.Parse(rest) is var uri && uri?.Scheme == null)
                    {
                        Console.WriteLine("error: not a URI: " + rest);
                        break;
                    }

                    ActivityThread.Deliver(new Intent(Intent.ActionView, uri).AddCategory(Intent.CategoryBrowsable));
                    break;
                default:
                    Console.WriteLine("error: unknown command '" + command + "' (screen, tap ID, type ID TEXT, item LIST-ID N, back, home, resume, wait, open URI, start KEY=VALUE ..., push KEY=VALUE ..., notification N, sdk, nfc HEX, quit)");
                    break;
            }
        }

        /// <summary>The app's HTTP requests in flight, counted from System.Net.Http's diagnostic events.</summary>
        private static int requestsInFlight;

        private sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, (name, request, context) => true);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref requestsInFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref requestsInFlight);
            }

            public void OnCompleted() { }

            public void OnError(Exception error) { }
        }

        /// <summary>Waits until the main thread, the thread pool's queue, the app's HTTP requests and the browser are quiet for
        /// half a second. Work that waits (a timer, main-thread work posted for later, a dialog's answer) is not counted, as on Android.</summary>
        private static bool WaitIdle(TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            var quietSince = DateTime.MaxValue;
            while (DateTime.UtcNow < until)
            {
                bool quiet = Looper.MainLooper.IsIdle(TimeSpan.Zero) && ThreadPool.PendingWorkItemCount == 0
                    && Volatile.Read(ref requestsInFlight) == 0 && !Browser.IsBusy;
                if (!quiet) quietSince = DateTime.MaxValue;
                else if (quietSince == DateTime.MaxValue) quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(500)) return true;
                Thread.Sleep(50);
            }

            return false;
        }

        private static void Crash(Exception e)
        {
            while (e is TargetInvocationException { InnerException: not null } || e is AggregateException { InnerException: not null }) e = e.InnerException;
            Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message.Split('\n')[0]);
            Console.Error.WriteLine(e);
        }

        private static void PrintScreen()
        {
            var top = ActivityThread.Top;
            if (top == null)
            {
                Console.WriteLine("activity: (none)");
            }
            else
            {
                Console.WriteLine("activity: " + top.GetType().Name + (string.IsNullOrEmpty(top.Title) ? string.Empty : " \"" + top.Title + "\""));
                if (top is AndroidX.Fragment.App.FragmentActivity fa) PrintFragments(fa.SupportFragmentManager, 1);
            }

            foreach (var w in ActivityThread.Windows.ToList()) Console.WriteLine("dialog: " + w.Kind);
            List<string> toasts;
            lock (ActivityThread.Toasts)
            {
                toasts = ActivityThread.Toasts.ToList();
                ActivityThread.Toasts.Clear();
            }

            foreach (var t in toasts) Console.WriteLine("toast: \"" + t + "\"");
            List<Notification> notifications;
            lock (ActivityThread.Notifications) notifications = ActivityThread.Notifications.ToList();

            foreach (var n in notifications) Console.WriteLine("notification: \"" + n.Title + "\" \"" + n.Text + "\"");
            if (top != null)
            {
                Console.WriteLine("views:");
                foreach (var v in ((ViewGroup)top.Window.DecorView.FindViewById(Android.Resource.Id.Content)).Children) PrintView(v, 1);
            }

            foreach (var w in ActivityThread.Windows.ToList())
            {
                Console.WriteLine("dialog views (" + w.Kind + "):");
                if (w.Root?.FindViewById(Android.Resource.Id.Content) is ViewGroup content) foreach (var v in content.Children) PrintView(v, 1);
                else if (w.Root != null) PrintView(w.Root, 1);
            }
        }

        private static void PrintFragments(AndroidX.Fragment.App.FragmentManager manager, int depth)
        {
            foreach (var f in manager.Fragments)
            {
                var where = f.Id != 0 ? " in " + (ResourceTable.NameOf(f.Id) ?? "-") : string.Empty;
                Console.WriteLine(new string(' ', depth * 2) + "fragment: " + f.GetType().Name + where + (f.IsHidden ? " (hidden)" : string.Empty));
                if (f is Android.Gms.Maps.SupportMapFragment { Map: { } map }) PrintMap(map, depth + 1);
                if (f.IsAdded && f.View != null) PrintFragments(f.ChildFragmentManager, depth + 1);
            }
        }

        private static void PrintMap(Android.Gms.Maps.GoogleMap map, int depth)
        {
            var camera = map.CameraPosition;
            var indent = new string(' ', depth * 2);
            Console.WriteLine(FormattableString.Invariant($"{indent}map: camera {camera.Target.Latitude:0.####},{camera.Target.Longitude:0.####} zoom {camera.Zoom:0.#}, {map.Markers.Count(m => m.Visible)} markers"));
            foreach (var marker in map.Markers.Where(m => m.Visible)) Console.WriteLine(FormattableString.Invariant($"{indent}  marker {marker.Position.Latitude:0.####},{marker.Position.Longitude:0.####} \"{marker.Title}\""));
        }

        private static void PrintView(View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible) return;
            var name = ResourceTable.NameOf(view.Id) ?? "-";
            var line = new string(' ', depth * 2) + name + " " + view.GetType().Name;
            if (view is TextView text)
            {
                if (!string.IsNullOrEmpty(text.Text)) line += " \"" + text.Text.Replace("\n", "\\n") + "\"";
                else if (!string.IsNullOrEmpty(text.Hint)) line += " hint=\"" + text.Hint + "\"";
                if (!string.IsNullOrEmpty(text.Error)) line += " error=\"" + text.Error + "\"";
            }
            else if (view is Android.Webkit.WebView web)
            {
                line += " url=" + web.Url + (string.IsNullOrEmpty(web.Title) ? string.Empty : " \"" + web.Title + "\"");
                Console.WriteLine(line);
                var pageText = System.Text.RegularExpressions.Regex.Replace(web.PageText ?? string.Empty, "\\s+", " ").Trim();
                if (pageText.Length > 0) Console.WriteLine(new string(' ', depth * 2 + 2) + "text \"" + pageText + "\"");
                foreach (var (fieldName, _, element) in Browser.Fields(WebPage(web)))
                {
                    var value = element is AngleSharp.Html.Dom.IHtmlInputElement input ? input.Value : element.TextContent.Trim();
                    Console.WriteLine(new string(' ', depth * 2 + 2) + fieldName + " " + (element.GetAttribute("type") ?? element.LocalName) + (string.IsNullOrEmpty(value) ? string.Empty : " \"" + value + "\""));
                }

                return;
            }
            else if (!string.IsNullOrEmpty(view.ContentDescription))
            {
                line += " (" + view.ContentDescription + ")";
            }

            // A text field's layout shows the error the app gave it, under its field.
            if (view is Google.Android.Material.TextField.TextInputLayout { Error: { Length: > 0 } layoutError }) line += " error=\"" + layoutError + "\"";
            if (view is Google.Android.Material.Tabs.TabLayout tabs)
            {
                // Its tabs by their position, for item; the selected one is marked.
                line += " tabs:" + string.Concat(Enumerable.Range(0, tabs.TabCount).Select(tabs.GetTabAt).Select(t =>
                    " " + t.Position + " \"" + (t.Text ?? (t.CustomView as TextView)?.Text) + "\"" + (t.IsSelected ? " [selected]" : string.Empty)));
            }

            if (view is ICheckable { Checked: true }) line += " [checked]";
            if (!view.Enabled) line += " [disabled]";
            bool isWrapper = name == "-" && view is ViewGroup && !(view is TextView) && !view.HasOnClickListeners;
            if (!isWrapper) Console.WriteLine(line);
            if (view is ViewGroup group)
            {
                foreach (var child in group.Children.ToList()) PrintView(child, isWrapper ? depth : depth + 1);
            }
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Android.Webkit.WebView, Tuple<string, AngleSharp.Html.Dom.IHtmlDocument>> WebPages = new();

        /// <summary>The page a web view of the app shows, parsed once for each load (typed values stay until it loads again).</summary>
        private static AngleSharp.Html.Dom.IHtmlDocument WebPage(Android.Webkit.WebView web)
        {
            if (web.Html == null) return null;
            if (!WebPages.TryGetValue(web, out var page) || !ReferenceEquals(page.Item1, web.Html))
            {
                page = Tuple.Create(web.Html, new AngleSharp.Html.Parser.HtmlParser().ParseDocument(web.Html));
                WebPages.AddOrUpdate(web, page);
            }

            return page.Item2;
        }

        /// <summary>type and tap on the form fields of a web view the app shows, by their names, where no view has that id.</summary>
        private static bool RunInWebPage(string command, string rest)
        {
            if ((command != "type" && command != "tap") || ActivityThread.Top == null) return false;
            var name = rest.Split(' ', 2)[0];
            var root = ActivityThread.Top.Window.DecorView;
            if (Shown(root).Any(v => ResourceTable.NameOf(v.Id) == name)) return false;
            foreach (var web in Shown(root).OfType<Android.Webkit.WebView>())
            {
                var field = Browser.Fields(WebPage(web)).FirstOrDefault(f => f.Id == name);
                if (field.Element == null) continue;
                if (command == "type")
                {
                    // Only an input takes text here. A textarea of the page gets the takes-no-text
                    // error, though Browser.Run and a real web view let one be typed into.
                    if (field.Element is AngleSharp.Html.Dom.IHtmlInputElement { Type: not "submit" } input) input.Value = rest.Split(' ', 2).Skip(1).FirstOrDefault() ?? string.Empty;
                    else Console.WriteLine("error: view '" + name + "' takes no text");
                    return true;
                }

                if (field.Element is AngleSharp.Html.Dom.IHtmlInputElement { Type: not "submit" })
                {
                    Console.WriteLine("note: view '" + name + "' has no click listener");
                    return true;
                }

                // The form goes as the web view sends it: POST as form data, GET in the query.
                var pairs = field.Form.Elements.OfType<AngleSharp.Html.Dom.IHtmlInputElement>()
                    .Where(i => !string.IsNullOrEmpty(i.Name) && i.Type != "submit" && ((i.Type != "checkbox" && i.Type != "radio") || i.IsChecked))
                    .Select(i => (i.Name, i.Value)).ToList();
                if (!string.IsNullOrEmpty(field.Element.GetAttribute("name"))) pairs.Add((field.Element.GetAttribute("name"), field.Element.GetAttribute("value") ?? string.Empty));
                // Only input elements go into the body. Textareas and selects, which a real web
                // view sends, are left out, and spaces are escaped as %20 where a browser's form
                // encoding writes +.
                var body = string.Join("&", pairs.Select(p => Uri.EscapeDataString(p.Item1) + "=" + Uri.EscapeDataString(p.Item2 ?? string.Empty)));
                var action = new Uri(new Uri(web.Url), string.IsNullOrEmpty(field.Form.GetAttribute("action")) ? web.Url : field.Form.GetAttribute("action")).ToString();
                if (string.Equals(field.Form.Method, "post", StringComparison.OrdinalIgnoreCase)) web.PostUrl(action, System.Text.Encoding.UTF8.GetBytes(body));
                else web.LoadUrl(action.Split('?')[0] + "?" + body);
                return true;
            }

            return false;
        }

        /// <summary>The first shown view with this id name, topmost window first; prints an error if none.</summary>
        private static View Find(string idName)
        {
            var roots = ActivityThread.Windows.Select(w => w.Root).Reverse().ToList();
            if (ActivityThread.Top != null) roots.Add(ActivityThread.Top.Window.DecorView);
            foreach (var root in roots.Where(r => r != null))
            {
                var found = Shown(root).FirstOrDefault(v => ResourceTable.NameOf(v.Id) == idName);
                if (found != null) return found;
            }

            Console.WriteLine("error: no view '" + idName + "' on screen");
            return null;
        }

        /// <summary>The views a view lies in, nearest first: a touch a view doesn't take goes to them, as on Android.</summary>
        private static IEnumerable<View> Ancestors(View view)
        {
            for (var parent = view.Parent as View; parent != null; parent = parent.Parent as View) yield return parent;
        }

        private static IEnumerable<View> Shown(View view)
        {
            if (view.Visibility != ViewStates.Visible) yield break;
            yield return view;
            if (view is ViewGroup group)
            {
                foreach (var child in group.Children.ToList())
                {
                    foreach (var v in Shown(child)) yield return v;
                }
            }
        }

        /// <summary>The device's own apps: a browser for http(s) pages, a PDF viewer for PDF files.</summary>
        private static string ExternalApp(Intent intent)
        {
            var uri = intent.Data?.ToString();
            if (intent.Action != Intent.ActionView) return null;
            if (uri != null && (uri.StartsWith("http://") || uri.StartsWith("https://"))) return "device.browser";
            return intent.Type == PdfViewer.MimeType || (uri != null && uri.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) ? "device.pdfviewer" : null;
        }

        /// <summary>An intent no app activity takes: an http(s) page opens in the device's browser, a PDF file in its PDF viewer, others are noted.</summary>
        private static void OpenExternally(Intent intent)
        {
            var uri = intent.Data?.ToString();
            switch (ExternalApp(intent))
            {
                case "device.browser":
                    Browser.Open(uri);
                    return;
                case "device.pdfviewer":
                    PdfViewer.Open(intent.Data);
                    return;
            }

            // Only the browser and the PDF viewer exist on this device. Any other intent that no
            // activity of the app takes, such as mail or a phone number, is only noted, where a
            // device would open another app or report that none can.
            Console.WriteLine("note: outside app asked for " + intent);
        }

        private static string FindRoot()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "AppClaims"))) return dir.FullName;
                }
            }

            return Directory.GetCurrentDirectory();
        }

        /// <summary>The application class and the launcher activity the manifest names, found in the app by [Register], [Application]/[Activity] Name or class name.</summary>
        private static (Type Application, Type Launcher) ReadManifest(Assembly app, string path)
        {
            var types = FindTypes(app);
            if (!File.Exists(path))
            {
                Console.WriteLine("note: no manifest at " + path);
                // Without a manifest the app still starts here, with types picked by their
                // attributes, though Android cannot install an app that has none.
                return (types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null),
                    types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            }

            var manifest = XDocument.Load(path).Root;
            var package = (string)manifest.Attribute("package") ?? string.Empty;
            Application.PackageNameValue = package;
            var application = manifest.Element("application");
            var appName = (string)application?.Attribute(AndroidNs + "name");
            var launcherName = application?.Elements("activity").Concat(application.Elements("activity-alias"))
                .Where(a => a.Elements("intent-filter").Any(f =>
                    f.Elements("action").Any(x => (string)x.Attribute(AndroidNs + "name") == Intent.ActionMain) &&
                    f.Elements("category").Any(x => (string)x.Attribute(AndroidNs + "name") == Intent.CategoryLauncher)))
                .Select(a => (string)a.Attribute(AndroidNs + "targetActivity") ?? (string)a.Attribute(AndroidNs + "name"))
                .FirstOrDefault();
            var appType = appName == null ? null : Lookup(types, appName, package, typeof(Application));
            var launcher = launcherName == null ? null : Lookup(types, launcherName, package, typeof(Activity));
            if (appName != null && appType == null) Console.WriteLine("error: the manifest's application " + appName + " is not in the app");
            if (launcherName != null && launcher == null) Console.WriteLine("error: the manifest's launcher activity " + launcherName + " is not in the app");
            return (appType, launcher);
        }

        private static Type[] FindTypes(Assembly app)
        {
            try { return app.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        private static Type Lookup(Type[] types, string name, string package, Type baseType)
        {
            if (name.StartsWith(".")) name = package + name;
            string Norm(string s) => s?.Replace('/', '.');
            var candidates = types.Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract).ToList();
            // Android loads exactly the class the manifest names. This lookup also takes a .NET
            // type by full name or, last, the first type whose simple name matches the name's last
            // part, so a manifest name can match a type Android would not find.
            return candidates.FirstOrDefault(t => Norm(t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false)?.Name) == name)
                ?? candidates.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>(false)?.Name == name || t.GetCustomAttribute<ApplicationAttribute>(false)?.Name == name)
                ?? candidates.FirstOrDefault(t => t.FullName == name)
                ?? candidates.FirstOrDefault(t => t.Name == name.Split('.').Last());
        }
    }
}
