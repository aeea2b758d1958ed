// Stand-in for Unity's Resources and TextAsset. Files under any Assets/**/Resources folder are the resources:
// .xml .txt .json .bytes .csv load as TextAsset; <name>.prefab is a prefab in the stand-in's plain JSON form:
//   { "name": "...", "layer": 0, "tag": "...", "active": true,
//     "components": [ { "type": "Full.Type.Name", "fields": { "field": value, "ref": {"resource": "Path"} } } ],
//     "children": [ { ...the same... } ] }
// Field values are numbers, strings, bools, enum names, arrays, objects for [Serializable] classes and
// {"resource": "path"} for an asset. The loaded prefab is a template in no scene: Instantiate it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static partial class Resources
    {
        static readonly string[] s_TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = LoadAsset(path);
            if (asset == null) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path, Type type)
        {
            var names = new SortedSet<string>();
            foreach (string root in Roots())
            {
                string dir = Path.Combine(root, path);
                if (!Directory.Exists(dir)) continue;
                foreach (string f in Directory.GetFiles(dir))
                    names.Add(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'));
            }
            return names.Select(n => Load(n, type)).Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            StandInEngine.Later(request, () => request.asset = Load(path, type));
            return request;
        }

        /// <summary>
        /// Frees nothing and just completes later, unlike Unity, which unloads assets that nothing
        /// references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return StandInEngine.Later(() => { }); }
        /// <summary>
        /// Does nothing, so the asset stays cached and Load gives the same object again, while
        /// Unity unloads it from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Gives what Object.FindObjectsOfType gives, whereas Unity's version also returns loaded
        /// assets, prefabs and hidden objects.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfType<T>(); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfType(type); }

        internal static void ClearCache() { s_Cache.Clear(); }

        static IEnumerable<string> Roots()
        {
            string assets = Path.Combine(ProjectPaths.Root, "Assets");
            if (!Directory.Exists(assets)) return new string[0];
            return Directory.GetDirectories(assets, "Resources", SearchOption.AllDirectories).OrderBy(d => d);
        }

        /// <summary>
        /// Only prefabs and the text extensions above load, and any other file, such as a texture
        /// or audio clip, gives null, while Unity loads those kinds as well.
        /// </summary>
        static Object LoadAsset(string path)
        {
            path = path.Replace('\\', '/').TrimStart('/');
            if (s_Cache.TryGetValue(path, out Object cached)) return cached;
            Object asset = null;
            foreach (string root in Roots())
            {
                string file = Path.Combine(root, path);
                if (File.Exists(file + ".prefab")) { asset = PrefabLoader.Load(File.ReadAllText(file + ".prefab")); break; }
                string text = s_TextExtensions.Select(e => file + e).FirstOrDefault(File.Exists);
                if (text != null) { asset = new TextAsset(File.ReadAllBytes(text), Path.GetFileName(path)); break; }
            }
            if (asset != null) s_Cache[path] = asset;
            return asset;
        }
    }

    internal static class PrefabLoader
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Load(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return Build(doc.RootElement, null);
        }

        static GameObject Build(JsonElement e, Transform parent)
        {
            var go = new GameObject(Str(e, "name") ?? "Prefab", true);
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("active", out JsonElement active)) go.m_ActiveSelf = active.GetBoolean();
            if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type type = FindType(Str(c, "type"));
                    if (type == null) { Debug.LogError("Prefab " + go.name + ": unknown component type " + Str(c, "type")); continue; }
                    Component comp = type == typeof(Transform) ? go.transform : World.AttachComponent(go, type, false);
                    if (comp != null && c.TryGetProperty("fields", out JsonElement fields)) SetMembers(comp, fields);
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement c in children.EnumerateArray()) Build(c, go.transform);
            return go;
        }

        static string Str(JsonElement e, string name) { return e.TryGetProperty(name, out JsonElement v) ? v.GetString() : null; }

        internal static Type FindType(string name)
        {
            if (name == null) return null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false);
                if (t != null) return t;
            }
            return null;
        }

        static void SetMembers(object target, JsonElement fields)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                Type owner = target.GetType();
                FieldInfo f = null; PropertyInfo prop = null;
                for (Type t = owner; t != null && f == null && prop == null; t = t.BaseType)
                {
                    f = t.GetField(p.Name, Flags | BindingFlags.DeclaredOnly);
                    if (f == null) prop = t.GetProperty(p.Name, Flags | BindingFlags.DeclaredOnly);
                }
                if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType));
                else if (prop != null && prop.CanWrite) prop.SetValue(target, Convert(p.Value, prop.PropertyType));
                else Debug.LogError("Prefab: " + owner.Name + " has no member " + p.Name);
            }
        }

        static object Convert(JsonElement v, Type type)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type);
            MethodInfo fromInt = type.GetMethod("op_Implicit", new[] { typeof(int) });
            if (v.ValueKind == JsonValueKind.Number && fromInt != null) return fromInt.Invoke(null, new object[] { v.GetInt32() });
            if (type.IsArray)
            {
                JsonElement[] items = v.EnumerateArray().ToArray();
                Array arr = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], type.GetElementType()), i);
                return arr;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("resource", out JsonElement res))
                return Resources.Load(res.GetString(), type);
            object obj = Activator.CreateInstance(type, true);
            Serializer.FillDefaults(obj);
            SetMembers(obj, v);
            return obj;
        }
    }
}
