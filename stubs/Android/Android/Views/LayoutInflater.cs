// Stand-in for Android.Views.LayoutInflater: builds a view tree from the app's layout XML
// (Resources/layout/NAME.xml). Element names map to stand-in or app view classes by their simple name or
// [Register] name; an unknown element becomes a FrameLayout (with children) or a plain View.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        private static readonly ConcurrentDictionary<string, Type> ViewTypes = new ConcurrentDictionary<string, Type>();

        protected LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static LayoutInflater FromContext(Context context) => From(context);

        /// <summary>An inflater whose &lt;fragment&gt; elements become children of <paramref name="owner"/> (a fragment).</summary>
        internal static LayoutInflater ForFragment(Context context, AndroidX.Fragment.App.Fragment owner) => new LayoutInflater(context) { owner = owner };

        private AndroidX.Fragment.App.Fragment owner;

        public LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext) { owner = owner };

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var file = ResourceTable.LayoutFile(resource);
            if (file == null || !File.Exists(file)) throw new Resources.NotFoundException("Layout resource ID #0x" + resource.ToString("x") + " (" + (ResourceTable.NameOf(resource) ?? "unknown") + ")");
            var element = XDocument.Load(file).Root;
            if (element.Name.LocalName == "merge")
            {
                // Android raises an InflateException here rather than InvalidOperationException.
                if (root == null || !attachToRoot) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(element, root);
                return root;
            }

            var view = Build(element);
            // When attachToRoot is false the root is not used at all, whereas Android still asks
            // it to build layout params from the element's attributes.
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }

            return view;
        }

        private void AddChildren(XElement parent, ViewGroup group)
        {
            foreach (var child in parent.Elements())
            {
                var name = child.Name.LocalName;
                // Both elements are dropped, whereas Android gives focus to the enclosing view for
                // requestFocus and sets a keyed tag for tag.
                if (name == "requestFocus" || name == "tag") continue;
                if (name == "include")
                {
                    // Only the include's id and visibility override the included root; Android
                    // also applies its layout_width and layout_height when both are given.
                    var layout = ResourceTable.Resolve((string)child.Attribute("layout"));
                    int count = group.ChildCount;
                    Inflate(layout, group, true);
                    var included = group.ChildCount > count ? group.GetChildAt(group.ChildCount - 1) : null;
                    var idOverride = (string)child.Attribute(ResourceTable.AndroidNs + "id");
                    if (included != null && idOverride != null) included.Id = ResourceTable.Resolve(idOverride);
                    if (included != null) ApplyVisibility(included, (string)child.Attribute(ResourceTable.AndroidNs + "visibility"));
                    continue;
                }

                group.AddView(Build(child));
            }
        }

        private View Build(XElement element)
        {
            var name = element.Name.LocalName;
            if (name == "view") name = (string)element.Attribute("class") ?? "View";
            var attrs = new AttributeSet(element);
            var fragmentClass = attrs.Android("name") ?? (string)element.Attribute("class");
            if (name == "fragment" || (name.EndsWith("FragmentContainerView") && fragmentClass != null))
            {
                return InflateFragment(fragmentClass, attrs);
            }

            var view = Create(name, attrs, element.HasElements);
            view.Attributes = attrs;
            Apply(view, attrs);
            if (element.HasElements && view is ViewGroup group) AddChildren(element, group);
            view.OnFinishInflate();
            return view;
        }

        /// <summary>A layout's &lt;fragment&gt;: a frame holding the named fragment, added at once to the owning fragment manager.</summary>
        private View InflateFragment(string className, AttributeSet attrs)
        {
            var frame = new AndroidX.Fragment.App.FragmentContainerView(Context, attrs);
            Apply(frame, attrs);
            // A fragment frame without an id gets a generated one; Android instead throws unless
            // the element has an id, a tag or a parent with an id.
            if (frame.Id == View.NoId) frame.Id = View.GenerateViewId();
            var type = className == null ? null : FragmentTypes.GetOrAdd(className, FindFragmentType);
            var manager = owner?.ChildFragmentManager ?? (Context as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager;
            // A class that cannot be found, or a missing fragment manager, only logs and leaves an
            // empty frame; Android fails the inflation with an exception.
            if (type == null || manager == null)
            {
                Console.Error.WriteLine("inflate: no fragment class " + className);
                return frame;
            }

            var fragment = (AndroidX.Fragment.App.Fragment)Activator.CreateInstance(type, true);
            manager.AddInLayout(fragment, frame, attrs.Android("tag"));
            return frame;
        }

        private static readonly ConcurrentDictionary<string, Type> FragmentTypes = new ConcurrentDictionary<string, Type>();

        private static Type FindFragmentType(string name)
        {
            var simple = name.Substring(name.LastIndexOf('.') + 1);
            var javaName = name.Replace('.', '/');
            foreach (var assembly in new[] { typeof(View).Assembly, ResourceTable.AppAssembly }.Where(a => a != null))
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var match = types.Where(t => typeof(AndroidX.Fragment.App.Fragment).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                    .FirstOrDefault(t => t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false)?.Name == javaName || t.FullName == name || t.Name == simple);
                if (match != null) return match;
            }

            return null;
        }

        private View Create(string name, AttributeSet attrs, bool hasChildren)
        {
            var type = ViewTypes.GetOrAdd(name, FindViewType);
            if (type != null)
            {
                var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (ctor != null) return (View)Invoke(ctor, Context, attrs);
                ctor = type.GetConstructor(new[] { typeof(Context) });
                if (ctor != null) return (View)Invoke(ctor, Context);
            }

            // A view group the layout names only by the abstract ViewGroup stands as the plainest one, a FrameLayout.
            return hasChildren || name == nameof(ViewGroup) ? new FrameLayout(Context) : new View(Context);
        }

        private static object Invoke(ConstructorInfo ctor, params object[] args)
        {
            try { return ctor.Invoke(args); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        private static Type FindViewType(string name)
        {
            var simple = name.Substring(name.LastIndexOf('.') + 1);
            var javaName = name.Replace('.', '/');
            var candidates = new List<Type>();
            foreach (var assembly in new[] { typeof(View).Assembly, ResourceTable.AppAssembly }.Where(a => a != null))
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types.Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
                {
                    var register = t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
                    if (register != null && (register.Name == javaName || register.Name == name)) return t;
                    if (t.Name == simple || t.FullName.Equals(name, StringComparison.OrdinalIgnoreCase)) candidates.Add(t);
                }
            }

            return candidates.OrderBy(t => t.Namespace == "Android.Widget" || t.Namespace == "Android.Views" ? 0 : 1).FirstOrDefault();
        }

        private static void Apply(View view, AttributeSet attrs)
        {
            var id = attrs.Android("id");
            if (id != null) view.Id = ResourceTable.Resolve(id);
            ApplyVisibility(view, attrs.Android("visibility"));
            if (attrs.Android("enabled") == "false") view.Enabled = false;
            if (attrs.Android("clickable") == "true") view.Clickable = true;
            else if (attrs.Android("clickable") == "false") view.Clickable = false;
            if (attrs.Android("contentDescription") is string cd) view.ContentDescription = ResourceTable.TextOf(cd);
            if (attrs.Android("tag") is string tag) view.Tag = ResourceTable.TextOf(tag);
            if (attrs.Android("alpha") is string alpha && float.TryParse(alpha, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var a)) view.Alpha = a;
            // Every view gets MarginLayoutParams whatever its parent, while Android builds the
            // parent's own params type, such as LinearLayout's with weight and gravity.
            view.LayoutParameters = new ViewGroup.MarginLayoutParams(Size(attrs.Android("layout_width")), Size(attrs.Android("layout_height")));
            if (view is TextView text)
            {
                if (attrs.Android("text") is string t) text.Text = ResourceTable.TextOf(t);
                if (attrs.Android("hint") is string h) text.Hint = ResourceTable.TextOf(h);
            }

            if (view is CompoundButton compound && attrs.Android("checked") == "true") compound.Checked = true;
            if (view is ImageView image && (attrs.Android("src") ?? attrs.App("srcCompat")) is string src) image.SetImageResource(ResourceTable.Resolve(src));
        }

        private static int Size(string value) => value switch
        {
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            "wrap_content" or null => ViewGroup.LayoutParams.WrapContent,
            _ => (int)Resources.ParseDimension(value.StartsWith("@") ? ResourceTable.Text(ResourceTable.Resolve(value)) : value),
        };

        private static void ApplyVisibility(View view, string visibility)
        {
            if (visibility == "gone") view.Visibility = ViewStates.Gone;
            else if (visibility == "invisible") view.Visibility = ViewStates.Invisible;
            else if (visibility == "visible") view.Visibility = ViewStates.Visible;
        }
    }
}

namespace Android.Util
{
    public partial interface IAttributeSet : Android.Runtime.IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue);
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);
    }

    /// <summary>The attributes of one layout element.</summary>
    internal sealed class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly List<XAttribute> attributes;

        public AttributeSet(XElement element) { attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList(); }

        public string Android(string name) => (string)attributes.FirstOrDefault(a => a.Name == ResourceTable.AndroidNs + name);

        public string App(string name) => (string)attributes.FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName.StartsWith("http://schemas.android.com/apk/res-auto"));

        public int AttributeCount => attributes.Count;

        public string GetAttributeName(int index) => attributes[index].Name.LocalName;

        public string GetAttributeValue(int index) => attributes[index].Value;

        public string GetAttributeValue(string namespaceUri, string name) =>
            (string)attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri));

        public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue) =>
            GetAttributeValue(namespaceUri, attribute) is string v ? v == "true" : defaultValue;

        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue) =>
            GetAttributeValue(namespaceUri, attribute) is string v && ResourceTable.Resolve(v) is var id && id != 0 ? id : defaultValue;

        public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue) =>
            int.TryParse(GetAttributeValue(namespaceUri, attribute), out var v) ? v : defaultValue;
    }
}
