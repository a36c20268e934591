// Stand-in for the packaged resource table of an Android app: maps the app's generated `Resource` ids to names
// (by reflection over the app assembly) and reads the values and layouts from its Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public static class ResourceTable
    {
        private static readonly Dictionary<(string Kind, string Name), int> Ids = new Dictionary<(string, string), int>();
        private static readonly Dictionary<int, (string Kind, string Name)> Names = new Dictionary<int, (string, string)>();
        private static readonly Dictionary<(string Kind, string Name), XElement> Values = new Dictionary<(string, string), XElement>();
        private static int nextId = 0x7f300000;

        public static string ResourceFolder { get; private set; }

        public static Assembly AppAssembly { get; private set; }

        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>Fills the table from the app's `*.Resource` classes and its Resources folder.</summary>
        public static void Load(Assembly app, string resourceFolder)
        {
            AppAssembly = app;
            ResourceFolder = resourceFolder;
            Type[] types;
            try { types = app.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var resource in types.Where(t => t.Name == "Resource" && t.DeclaringType == null).Append(typeof(Android.Resource)))
            {
                foreach (var nested in resource.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var kind = KindOf(nested.Name);
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int value = (int)field.GetValue(null);
                        var name = resource == typeof(Android.Resource) ? char.ToLowerInvariant(field.Name[0]) + field.Name.Substring(1) : field.Name;
                        Ids.TryAdd((kind, name), value);
                        Names.TryAdd(value, (kind, name));
                    }
                }
            }

            var values = Path.Combine(resourceFolder ?? string.Empty, "values");
            if (Directory.Exists(values))
            {
                foreach (var file in Directory.GetFiles(values, "*.xml"))
                {
                    // A styleable's attributes (with their enum values) are read as attr resources too.
                    foreach (var e in XDocument.Load(file).Root.Elements().SelectMany(r => r.Elements("attr").Prepend(r)))
                    {
                        var name = (string)e.Attribute("name");
                        if (name == null) continue;
                        var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") ?? "item" : e.Name.LocalName;
                        if (kind == "string-array" || kind == "integer-array") kind = "array";
                        Values[(kind, name)] = e;
                    }
                }
            }
        }

        private static string KindOf(string nestedName) => nestedName switch
        {
            "Animation" => "anim",
            "Attribute" => "attr",
            "Boolean" => "bool",
            "Dimension" => "dimen",
            "Styleable" => "styleable",
            _ => nestedName.ToLowerInvariant(),
        };

        /// <summary>The id of a resource by kind and name, e.g. ("id", "main"); a name the app has no field for gets a new id.</summary>
        public static int IdOf(string kind, string name)
        {
            lock (Ids)
            {
                if (Ids.TryGetValue((kind, name), out var id)) return id;
                while (Names.ContainsKey(nextId)) nextId++;
                id = nextId++;
                Ids[(kind, name)] = id;
                Names[id] = (kind, name);
                return id;
            }
        }

        /// <summary>Resolves a reference like `@+id/foo`, `@string/bar` or `@android:id/list` to an id; 0 when it is none.</summary>
        public static int Resolve(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] != '@' && reference[0] != '?') return 0;
            var body = reference.Substring(1).TrimStart('+');
            body = body.Replace("android:", string.Empty);
            int slash = body.IndexOf('/');
            return slash < 0 ? 0 : IdOf(body.Substring(0, slash), body.Substring(slash + 1));
        }

        /// <summary>A fresh id with no name (View.GenerateViewId).</summary>
        public static int NewId()
        {
            lock (Ids)
            {
                while (Names.ContainsKey(nextId)) nextId++;
                Names[nextId] = ("id", null);
                return nextId++;
            }
        }

        public static string NameOf(int id) => id != 0 && Names.TryGetValue(id, out var n) ? n.Name : null;

        public static string KindOfId(int id) => id != 0 && Names.TryGetValue(id, out var n) ? n.Kind : null;

        public static string LayoutFile(int layoutId)
        {
            var name = NameOf(layoutId);
            return name == null ? null : Path.Combine(ResourceFolder ?? string.Empty, "layout", name.ToLowerInvariant() + ".xml");
        }

        public static XElement Value(int id) => Names.TryGetValue(id, out var n) && Values.TryGetValue(n, out var e) ? e : null;

        /// <summary>The text of a value resource, following `@kind/name` references.</summary>
        public static string Text(int id)
        {
            var e = Value(id);
            if (e == null) return null;
            var text = e.Value;
            return text.StartsWith("@") && Resolve(text) is var r && r != 0 && r != id ? Text(r) : Unescape(text);
        }

        /// <summary>Resolves a literal or `@string/...` value of a layout attribute.</summary>
        public static string TextOf(string attributeValue)
        {
            if (attributeValue == null || !attributeValue.StartsWith("@")) return attributeValue;
            return Text(Resolve(attributeValue)) ?? string.Empty;
        }

        public static string[] Array(int id) => Value(id)?.Elements("item").Select(i => TextOf(i.Value)).ToArray();

        private static string Unescape(string s) => s.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Trim('"');

        /// <summary>Formats an Android format string (`%1$s`, `%d`, `%s`) with .NET values.</summary>
        public static string Format(string format, params object[] args)
        {
            if (format == null || args == null || args.Length == 0) return format;
            int next = 0;
            return System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?[-0-9.,]*([sdfx%])", m =>
            {
                if (m.Groups[2].Value == "%") return "%";
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                return index < args.Length ? Convert.ToString(args[index], System.Globalization.CultureInfo.InvariantCulture) : m.Value;
            });
        }
    }
}
