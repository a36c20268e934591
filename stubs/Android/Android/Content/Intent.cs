// Stand-in for Android.Content.Intent, IntentFilter and Android.Net.Uri: an intent keeps its action, data,
// categories, flags, extras and target class in memory; the device routes it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using IParcelable = Android.OS.IParcelable;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        ForwardResult = 0x02000000,
        ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000,
        ResetTaskIfNeeded = 0x00200000,
        ClearWhenTaskReset = 0x00080000,
        NoAnimation = 0x00010000,
        ReorderToFront = 0x00020000,
        ClearTask = 0x00008000,
        GrantReadUriPermission = 0x00000001,
        GrantWriteUriPermission = 0x00000002,
    }

    public partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type) { PackageName = context?.PackageName; Type = type; ClassName = type?.FullName; }
        public ComponentName(string package, string className) { PackageName = package; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
        public Type Type { get; }
    }

    public partial class Intent : IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";

        private readonly List<string> categories = new List<string>();
        private Bundle extras;

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Type = other.Type; Flags = other.Flags; Component = other.Component; Package = other.Package;
            categories.AddRange(other.categories);
            if (other.extras != null) extras = new Bundle(other.extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; set; }
        public string Package { get; set; }
        public ICollection<string> Categories => categories.Count == 0 ? null : categories;
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        private Bundle Store => extras ??= new Bundle();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetPackage(string package) { Package = package; return this; }
        public Intent SetClass(Context context, Type type) { Component = new ComponentName(context, type); return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { if (!categories.Contains(category)) categories.Add(category); return this; }
        public bool HasCategory(string category) => categories.Contains(category);
        public bool HasExtra(string name) => extras?.ContainsKey(name) ?? false;
        public void RemoveExtra(string name) => extras?.Remove(name);
        public Intent PutExtras(Bundle bundle) { Store.PutAll(bundle); return this; }
        public Intent ReplaceExtras(Bundle bundle) { extras = bundle == null ? null : new Bundle(bundle); return this; }

        public Intent PutExtra(string name, string value) { Store.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { Store.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { Store.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Store.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { Store.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, float value) { Store.PutFloat(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Store.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { Store.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Store.PutParcelable(name, value); return this; }
        public Intent PutStringArrayListExtra(string name, IList<string> value) { Store.PutStringArrayList(name, value); return this; }

        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras?.GetInt(name, defaultValue) ?? defaultValue;
        public long GetLongExtra(string name, long defaultValue) => extras?.GetLong(name, defaultValue) ?? defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras?.GetBoolean(name, defaultValue) ?? defaultValue;
        public double GetDoubleExtra(string name, double defaultValue) => extras != null && extras.ContainsKey(name) ? extras.GetDouble(name) : defaultValue;
        public string[] GetStringArrayExtra(string name) => extras?.GetStringArray(name);
        public IList<string> GetStringArrayListExtra(string name) => extras?.GetStringArrayList(name);
        public Bundle GetBundleExtra(string name) => extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => extras?.GetParcelable(name);

        /// <summary>
        /// Unlike Android, which adds the title only when it is not null and carries the target's
        /// URI grant flags over to the chooser, this stub always stores the title extra and sets no
        /// flags on the chooser intent.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public override string ToString() => $"Intent {{ act={Action} dat={DataString} cmp={Component?.ClassName} }}";
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { actions.Add(action); }
        public void AddAction(string action) => actions.Add(action);
        public bool HasAction(string action) => actions.Contains(action);
    }
}

namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static readonly Uri Empty = Parse(string.Empty);

        /// <summary>
        /// A null string gives a null Uri in this stub, unlike Android, where Uri.parse throws a
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => uriString == null ? null : new StringUri(uriString);

        public static Uri FromParts(string scheme, string ssp, string fragment) => Parse(scheme + ":" + ssp + (fragment == null ? string.Empty : "#" + fragment));

        /// <summary>
        /// Unlike Android, which returns null for null input and leaves the characters !'()*
        /// unescaped, this stub turns null into an empty string, and EscapeDataString
        /// percent-encodes those characters.
        /// </summary>
        public static string Encode(string s) => System.Uri.EscapeDataString(s ?? string.Empty);

        public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        /// <summary>
        /// Android appends the segment as already encoded, after the path and before any query or
        /// fragment. This stub encodes the segment and appends it to the end of the whole string,
        /// so a base with a query or fragment gets the segment after them.
        /// </summary>
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => Parse(baseUri.ToString().TrimEnd('/') + "/" + Encode(pathSegment));

        public abstract string Scheme { get; }
        public abstract string Host { get; }
        public abstract string Path { get; }
        public abstract string Query { get; }
        public abstract string Fragment { get; }
        public abstract string Authority { get; }
        public abstract int Port { get; }
        public abstract string SchemeSpecificPart { get; }
        public IList<string> PathSegments => (Path ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToList();
        public string LastPathSegment => PathSegments.LastOrDefault();
        public string EncodedPath => Path;
        public string EncodedQuery => Query;
        public bool IsAbsolute => Scheme != null;
        /// <summary>
        /// Unlike Android, which treats a URI with no scheme as hierarchical, this stub gives false
        /// for a relative string such as "a/b", because SchemeSpecificPart is then the whole string
        /// and does not start with a slash.
        /// </summary>
        public bool IsHierarchical => SchemeSpecificPart?.StartsWith("/") ?? true;

        public ICollection<string> QueryParameterNames => ParseQuery().Select(p => p.Key).Distinct().ToList();

        public string GetQueryParameter(string key) => ParseQuery().Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault();

        public IList<string> GetQueryParameters(string key) => ParseQuery().Where(p => p.Key == key).Select(p => p.Value).ToList();

        public bool GetBooleanQueryParameter(string key, bool defaultValue)
        {
            var v = GetQueryParameter(key);
            // Android lower-cases the value before comparing it, so there "FALSE" reads as false.
            // In this stub the comparison is case-sensitive, so "FALSE" gives true.
            return v == null ? defaultValue : v != "false" && v != "0";
        }

        private IEnumerable<KeyValuePair<string, string>> ParseQuery()
        {
            if (string.IsNullOrEmpty(Query)) yield break;
            foreach (var part in Query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                yield return eq < 0
                    ? new KeyValuePair<string, string>(Decode(part), string.Empty)
                    : new KeyValuePair<string, string>(Decode(part.Substring(0, eq)), Decode(part.Substring(eq + 1).Replace('+', ' ')));
            }
        }

        public Builder BuildUpon() => new Builder(ToString());

        public override bool Equals(object obj) => obj is Uri other && other.ToString() == ToString();

        public override int GetHashCode() => ToString().GetHashCode();

        public partial class Builder : Java.Lang.Object
        {
            private string scheme, authority, path = string.Empty, fragment;
            private readonly List<string> query = new List<string>();

            public Builder() { }

            internal Builder(string uri)
            {
                var u = (StringUri)Parse(uri);
                scheme = u.Scheme; authority = u.Authority; path = u.Path ?? string.Empty; fragment = u.Fragment;
                if (!string.IsNullOrEmpty(u.Query)) query.AddRange(u.Query.Split('&'));
            }

            public Builder Scheme(string value) { scheme = value; return this; }
            public Builder Authority(string value) { authority = value; return this; }
            public Builder Path(string value) { path = value; return this; }
            public Builder AppendPath(string segment) { path = path.TrimEnd('/') + "/" + Encode(segment); return this; }
            public Builder AppendEncodedPath(string segment) { path = path.TrimEnd('/') + "/" + segment.TrimStart('/'); return this; }
            public Builder AppendQueryParameter(string key, string value) { query.Add(Encode(key) + "=" + Encode(value)); return this; }
            public Builder ClearQuery() { query.Clear(); return this; }
            public Builder Fragment(string value) { fragment = value; return this; }

            public Uri Build()
            {
                var s = (scheme != null ? scheme + ":" : string.Empty) + (authority != null ? "//" + authority : string.Empty) + path;
                if (query.Count > 0) s += "?" + string.Join("&", query);
                if (fragment != null) s += "#" + fragment;
                return Parse(s);
            }
        }
    }

    internal sealed class StringUri : Uri
    {
        private readonly string text;

        public StringUri(string text)
        {
            this.text = text;
            var rest = text;
            int hash = rest.IndexOf('#');
            if (hash >= 0) { FragmentValue = Decode(rest.Substring(hash + 1)); rest = rest.Substring(0, hash); }
            int colon = rest.IndexOf(':');
            int slash = rest.IndexOf('/');
            if (colon > 0 && (slash < 0 || colon < slash)) { SchemeValue = rest.Substring(0, colon); rest = rest.Substring(colon + 1); }
            SspValue = rest;
            int q = rest.IndexOf('?');
            if (q >= 0) { QueryValue = rest.Substring(q + 1); rest = rest.Substring(0, q); }
            if (rest.StartsWith("//"))
            {
                rest = rest.Substring(2);
                int end = rest.IndexOf('/');
                AuthorityValue = end < 0 ? rest : rest.Substring(0, end);
                rest = end < 0 ? string.Empty : rest.Substring(end);
                var hostPort = AuthorityValue.Substring(AuthorityValue.IndexOf('@') + 1);
                int pc = hostPort.LastIndexOf(':');
                HostValue = pc > 0 ? hostPort.Substring(0, pc) : hostPort;
                PortValue = pc > 0 && int.TryParse(hostPort.Substring(pc + 1), out var p) ? p : -1;
            }
            else
            {
                PortValue = -1;
            }

            PathValue = rest;
        }

        private string SchemeValue, HostValue, PathValue, QueryValue, FragmentValue, AuthorityValue, SspValue;
        private int PortValue;

        public override string Scheme => SchemeValue;
        public override string Host => HostValue;
        public override string Path => PathValue;
        public override string Query => QueryValue;
        public override string Fragment => FragmentValue;
        public override string Authority => AuthorityValue;
        public override int Port => PortValue;
        public override string SchemeSpecificPart => SspValue;

        public override string ToString() => text;
    }
}
