// Stand-in for Android's resource tables: the app's Resource class (ids by name) and its
// Resources/ folder (layouts, menus, values), read as plain XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace AndroidStub
{
    internal static class Res
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static Dictionary<string, Dictionary<string, int>> byName;
        private static Dictionary<int, (string Kind, string Name)> byValue;
        private static Dictionary<string, string> strings;
        private static Dictionary<string, string> colors;
        private static readonly Dictionary<string, XElement> files = new Dictionary<string, XElement>();
        private static int nextId = 0x7F500000;

        private static void Load()
        {
            if (byName != null)
                return;
            var names = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);
            var values = new Dictionary<int, (string, string)>();
            var attr = Host.AppAssembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
            var app = Host.AppAssembly.GetType(attr.FullName);
            foreach (var root in new[] { typeof(Android.Resource), app })
            {
                foreach (var nested in root?.GetNestedTypes() ?? new Type[0])
                {
                    var kind = nested.Name;
                    if (!names.TryGetValue(kind, out var map))
                        names[kind] = map = new Dictionary<string, int>();
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int v = (int)f.GetValue(null);
                        map[root == app ? f.Name : "android:" + f.Name] = v;
                        values[v] = (kind, f.Name);
                    }
                }
            }
            byValue = values;
            byName = names;
        }

        /// <summary>The id for a name written in XML (@+id/x, @id/x, @android:id/x); new names get a fresh id.</summary>
        public static int Id(string reference)
        {
            Load();
            var name = reference.Substring(reference.IndexOf('/') + 1);
            var map = byName.TryGetValue("Id", out var m) ? m : byName["Id"] = new Dictionary<string, int>();
            var key = reference.StartsWith("@android:") ? "android:" + name : name;
            lock (map)
            {
                if (!map.TryGetValue(key, out int id))
                {
                    map[key] = id = nextId++;
                    byValue[id] = ("Id", name);
                }
                return id;
            }
        }

        public static string Name(int value)
        {
            Load();
            return byValue.TryGetValue(value, out var r) ? r.Name : null;
        }

        /// <summary>Id of a reference like @layout/x or @drawable/y, 0 if unknown.</summary>
        public static int Ref(string reference)
        {
            Load();
            if (reference == null || !reference.StartsWith("@"))
                return 0;
            var slash = reference.IndexOf('/');
            var kind = reference.Substring(1, slash - 1).Replace("android:", "");
            kind = kind == "anim" ? "Animation" : char.ToUpper(kind[0]) + kind.Substring(1);
            var name = reference.Substring(slash + 1);
            return byName.TryGetValue(kind, out var map) && map.TryGetValue(name, out int v) ? v : 0;
        }

        private static void LoadValues()
        {
            if (strings != null)
                return;
            var s = new Dictionary<string, string>();
            var c = new Dictionary<string, string>();
            var dir = Path.Combine(Host.ResourcesDir, "values");
            if (Directory.Exists(dir))
            {
                foreach (var file in Directory.GetFiles(dir, "*.xml"))
                {
                    foreach (var e in XDocument.Load(file).Root.Elements())
                    {
                        var name = (string)e.Attribute("name");
                        if (e.Name.LocalName == "string")
                            s[name] = e.Value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
                        else if (e.Name.LocalName == "color")
                            c[name] = e.Value.Trim();
                    }
                }
            }
            colors = c;
            strings = s;
        }

        public static string String(int id)
        {
            LoadValues();
            var name = Name(id);
            return name != null && strings.TryGetValue(name, out var v) ? v : null;
        }

        /// <summary>A literal, or the value of @string/name.</summary>
        public static string Text(string value)
        {
            if (value == null || !value.StartsWith("@string/"))
                return value;
            LoadValues();
            return strings.TryGetValue(value.Substring(8), out var v) ? v : value;
        }

        public static int Color(int id)
        {
            LoadValues();
            var name = Name(id);
            var value = name != null && colors.TryGetValue(name, out var v) ? v : "#000000";
            while (value.StartsWith("@color/"))
                value = colors.TryGetValue(value.Substring(7), out v) ? v : "#000000";
            var argb = Convert.ToUInt32(value.TrimStart('#'), 16);
            return (int)(value.Length <= 7 ? argb | 0xFF000000 : argb);
        }

        /// <summary>Path of the file for a resource id in Resources/&lt;kind&gt;*/ (any extension), or null.</summary>
        public static string FilePath(int id)
        {
            Load();
            if (!byValue.TryGetValue(id, out var r))
                return null;
            var kind = r.Kind == "Animation" ? "anim" : r.Kind.ToLowerInvariant();
            if (!Directory.Exists(Host.ResourcesDir))
                return null;
            return Directory.GetDirectories(Host.ResourcesDir)
                .Where(d => Path.GetFileName(d).Split('-')[0].Equals(kind, StringComparison.OrdinalIgnoreCase))
                .SelectMany(d => Directory.GetFiles(d))
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(r.Name, StringComparison.OrdinalIgnoreCase));
        }

        public static XElement Xml(int id)
        {
            var path = FilePath(id);
            if (path == null)
                throw new InvalidOperationException("Resource ID #0x" + id.ToString("x"));
            lock (files)
            {
                if (!files.TryGetValue(path, out var root))
                    files[path] = root = XDocument.Load(path).Root;
                return root;
            }
        }

        public static string Attr(XElement e, string name)
        {
            return (string)e.Attribute(AndroidNs + name) ?? (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
        }
    }
}
