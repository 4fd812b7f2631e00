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
        private static readonly Dictionary<string, XElement> files = new Dictionary<string, XElement>();

        private static void Load()
        {
            if (byName != null)
                return;
            var names = new Dictionary<string, Dictionary<string, int>>();
            var values = new Dictionary<int, (string, string)>();
            var app = Host.AppAssembly.GetType(Host.AppAssembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>().FullName);
            foreach (var nested in app.GetNestedTypes())
            {
                var kind = nested.Name.ToLowerInvariant();
                var map = names[kind] = new Dictionary<string, int>();
                foreach (var f in nested.GetFields().Where(f => f.FieldType == typeof(int)))
                {
                    int v = (int)f.GetValue(null);
                    map[f.Name] = v;
                    values[v] = (kind, f.Name);
                }
            }
            byValue = values;
            byName = names;
        }

        /// <summary>The id for @+id/x or @id/x; -1 (no view's) for an unknown name.</summary>
        public static int Id(string reference)
        {
            Load();
            return byName["id"].TryGetValue(reference.Substring(reference.IndexOf('/') + 1), out int id) ? id : -1;
        }

        public static string Name(int value)
        {
            Load();
            return byValue.TryGetValue(value, out var r) ? r.Name : null;
        }

        /// <summary>Id of a reference like @layout/x or @drawable/y.</summary>
        public static int Ref(string reference)
        {
            Load();
            var slash = reference.IndexOf('/');
            return byName[reference.Substring(1, slash - 1)][reference.Substring(slash + 1)];
        }

        public static string String(int id)
        {
            var name = Name(id);
            // Only the default values/strings.xml is read, with no locale or other configuration
            // folders, and the element text comes back as written, without the escape and quote
            // processing Android applies to string resources.
            var file = XDocument.Load(Path.Combine(Host.ResourcesDir, "values", "strings.xml"));
            return file.Root.Elements().First(e => (string)e.Attribute("name") == name).Value;
        }

        /// <summary>Path of the file for a resource id in Resources/&lt;kind&gt;/ (any extension).</summary>
        public static string FilePath(int id)
        {
            Load();
            var r = byValue[id];
            // Only the unqualified Resources/<kind> folder is searched; Android also chooses among
            // qualified folders such as density variants.
            return Directory.GetFiles(Path.Combine(Host.ResourcesDir, r.Kind))
                .First(f => Path.GetFileNameWithoutExtension(f).Equals(r.Name, StringComparison.OrdinalIgnoreCase));
        }

        public static XElement Xml(int id)
        {
            var path = FilePath(id);
            lock (files)
            {
                if (!files.TryGetValue(path, out var root))
                    files[path] = root = XDocument.Load(path).Root;
                return root;
            }
        }

        public static string Attr(XElement e, string name)
        {
            return (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
        }
    }
}
