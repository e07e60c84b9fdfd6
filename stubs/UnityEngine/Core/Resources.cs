// Stand-in for the Unity engine: Resources.Load over src/Resources (views as GameObject trees,
// text assets, blank textures and audio clips), the view loader, Instantiate's deep copy, and
// JsonUtility (public and [SerializeField] fields through Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Resources.Load looks up an asset in a cache keyed by requested kind and path, or else builds
    /// it. Texture and audio types get a blank placeholder, TextAsset gets the text of a .json or
    /// .txt file, and other types get either a GameObject tree built from a JSON view or that file
    /// as text. A view's component fields are set from the file's values. Object.Instantiate goes
    /// through Prefabs.Clone, which copies a tree and remaps references into the copy. JsonUtility
    /// maps public and [SerializeField] fields through Newtonsoft.Json.
    /// </summary>
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    /// <summary>Textures are art: a blank placeholder.</summary>
    public class Texture : Object
    {
        /// <summary>
        /// Width and height are fixed at 0 in this stub, unlike Unity, where a texture reports its
        /// size in pixels.
        /// </summary>
        public virtual int width => 0;
        public virtual int height => 0;
    }

    /// <summary>Sounds are art: a blank clip one second long.</summary>
    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip is one second long in this stub, unlike Unity, where length is the clip's
        /// real duration in seconds.
        /// </summary>
        public float length => 1f;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// A view (path.json holding a GameObject tree) for GameObject or component types, a text asset
        /// (path.json or .txt) for TextAsset, a blank placeholder for textures and audio clips,
        /// else null. The same path gives the same asset.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            bool art = typeof(Texture).IsAssignableFrom(type) || typeof(AudioClip).IsAssignableFrom(type);
            string key = (art ? type.Name : type == typeof(TextAsset) ? "text" : "") + ":" + path;
            if (!s_cache.TryGetValue(key, out Object asset) || asset == null)
            {
                // For texture and audio types this stub makes a new placeholder for any path, even
                // one with no file behind it, unlike Unity, whose Resources.Load gives null when
                // no asset exists at the path.
                asset = art ? Placeholder(type, path) : type == typeof(TextAsset) ? ReadText(path) : LoadFile(path);
                if (asset == null)
                    return null;
                s_cache[key] = asset;
            }
            if (type.IsInstanceOfType(asset))
                return asset;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        private static Object Placeholder(Type type, string path)
        {
            var o = (Object)Activator.CreateInstance(type.IsAbstract ? typeof(Texture) : type);
            o.name = path.Substring(path.LastIndexOf('/') + 1);
            return o;
        }

        // A view when path.json holds an object with a "name", else the file as a text asset.
        private static Object LoadFile(string path)
        {
            // A prefab is read here from a JSON description in a Resources folder beside the
            // running program, not from Unity's own prefab asset format.
            string file = Path.Combine(Root, path + ".json");
            if (File.Exists(file) && JToken.Parse(File.ReadAllText(file)) is JObject json && json["name"]?.Type == JTokenType.String)
                return Prefabs.LoadView(path, json, s_cache);
            return ReadText(path);
        }

        private static TextAsset ReadText(string path)
        {
            foreach (string ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        internal static void ClearCache() => s_cache.Clear();
    }

    /// <summary>Views (prefabs) kept as assets, and copies of GameObject trees.</summary>
    internal static class Prefabs
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        // ---- serialized fields ----------------------------------------------------------------

        // Instance fields of a component or plain class, from its own type down to the engine's base classes.
        internal static List<FieldInfo> FieldsOf(Type type)
        {
            if (!s_fields.TryGetValue(type, out List<FieldInfo> list))
            {
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                     && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetFields(Declared));
                s_fields[type] = list;
            }
            return list;
        }

        // What Unity's serializer keeps: public or [SerializeField], not static, const, readonly or [NonSerialized].
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // A [Serializable] class of the game or the stand-ins (not a UnityEngine.Object, not a library collection).
        private static bool IsPlainClass(Type t) =>
            t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t != typeof(string) && !(t.Namespace ?? "").StartsWith("System");

        private static object Create(Type t) =>
            t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>Unity's serializer never leaves these null: strings, lists, arrays and [Serializable] classes.</summary>
        internal static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in FieldsOf(target.GetType()))
            {
                if (!IsSerialized(f) || f.GetValue(target) != null)
                    continue;
                Type t = f.FieldType;
                if (t == typeof(string))
                    f.SetValue(target, "");
                else if (IsList(t))
                    f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsArray && t.GetArrayRank() == 1)
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsPlainClass(t) && depth < 7)
                {
                    object value = Create(t);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        // ---- views ----------------------------------------------------------------------------

        private sealed class View
        {
            public string path;
            public GameObject root;
        }

        internal static GameObject LoadView(string path, JObject json, Dictionary<string, Object> cache)
        {
            var view = new View { path = path };
            var fields = new List<(Component, JObject)>();
            view.root = Build(json, null, fields, view);
            cache[":" + path] = view.root;   // a view may refer to itself
            foreach ((Component c, JObject values) in fields)
                if (values != null)
                    foreach (JProperty p in values.Properties())
                        SetMember(c, p.Name, p.Value, view);
            // AutoFill gives each serialized GameObject or component field that is still null
            // after the view's values a new child object, unlike Unity, which leaves an unassigned
            // reference null in the loaded prefab.
            foreach ((Component c, JObject _) in fields)
                AutoFill(c, new List<Type> { c.GetType() });
            return view.root;
        }

        private static GameObject Build(JObject json, Transform parent, List<(Component, JObject)> fields, View view)
        {
            var go = new GameObject((string)json["name"] ?? "GameObject", true);
            if (parent != null)
                Attach(go.transform, parent);
            go.m_activeSelf = json["active"]?.Value<bool>() ?? true;
            JToken layer = json["layer"];
            if (layer != null)
                go.layer = Math.Max(0, layer.Type == JTokenType.String ? LayerMask.NameToLayer((string)layer) : (int)layer);
            if (json["tag"] != null)
                go.tag = (string)json["tag"];
            Transform t = go.transform;
            t.localPosition = json["position"] != null ? (Vector3)Convert(json["position"], typeof(Vector3), view) : Vector3.zero;
            t.localRotation = json["rotation"] != null ? Quaternion.Euler((Vector3)Convert(json["rotation"], typeof(Vector3), view)) : Quaternion.identity;
            t.localScale = json["scale"] != null ? (Vector3)Convert(json["scale"], typeof(Vector3), view) : Vector3.one;
            foreach (JObject comp in json["components"] ?? new JArray())
            {
                string typeName = (string)comp["type"];
                if (typeName == "Transform")
                    continue;
                Type type = FindType(typeName);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogWarning("View " + view.path + ": unknown component type " + typeName);
                    continue;
                }
                fields.Add((go.CreateComponent(type), comp["fields"] as JObject));
            }
            foreach (JObject child in json["children"] ?? new JArray())
                Build(child, go.transform, fields, view);
            return go;
        }

        private static void Attach(Transform child, Transform parent)
        {
            child.m_parent = parent;
            parent.m_children.Add(child);
        }

        /// <summary>A type by name in the loaded assemblies: as given, or in UnityEngine.</summary>
        internal static Type FindType(string name)
        {
            if (name == null)
                return null;
            if (!s_types.TryGetValue(name, out Type found))
            {
                for (int pass = 0; pass < 2 && found == null; ++pass)
                {
                    if (pass == 1)
                        LoadReferencedAssemblies();
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                        if ((found = a.GetType(name) ?? a.GetType("UnityEngine." + name)) != null)
                            break;
                }
                s_types[name] = found;
            }
            return found;
        }

        // The game's assembly may not be loaded yet when a view is read first.
        private static void LoadReferencedAssemblies()
        {
            var loaded = new HashSet<string>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                loaded.Add(a.GetName().Name);
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (AssemblyName reference in a.GetReferencedAssemblies())
                    if (loaded.Add(reference.Name))
                        try { Assembly.Load(reference); } catch (Exception) { }
        }

        // Sets a field (any visibility, base classes too) or else a settable property from a view value.
        private static void SetMember(object target, string name, JToken value, View view)
        {
            try
            {
                for (Type t = target.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(name, Declared);
                    if (f != null)
                    {
                        f.SetValue(target, Convert(value, f.FieldType, view));
                        return;
                    }
                }
                PropertyInfo p = target.GetType().GetProperty(name, Declared & ~BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite)
                    p.SetValue(target, Convert(value, p.PropertyType, view));
                else
                    Debug.LogWarning("View " + view.path + ": " + target.GetType().Name + " has no field " + name);
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                Debug.LogWarning("View " + view.path + ": " + target.GetType().Name + "." + name + ": " + (e.InnerException ?? e).Message);
            }
        }

        private static object Convert(JToken token, Type type, View view)
        {
            if (token == null || token.Type == JTokenType.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (typeof(Object).IsAssignableFrom(type))
                return Reference((string)token, type, view);
            if (type.IsEnum)
                return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (long)token);
            if (token is JArray a)
            {
                float F(int i) => i < a.Count ? (float)a[i] : 0f;
                if (type == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
                if (type == typeof(Vector2)) return new Vector2(F(0), F(1));
                if (type == typeof(Vector4)) return new Vector4(F(0), F(1), F(2), F(3));
                if (type == typeof(Color)) return new Color(F(0), F(1), F(2), a.Count > 3 ? F(3) : 1f);
                if (type == typeof(Quaternion)) return a.Count > 3 ? new Quaternion(F(0), F(1), F(2), F(3)) : Quaternion.Euler(F(0), F(1), F(2));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(type.GetElementType(), a.Count);
                    for (int i = 0; i < a.Count; ++i)
                        array.SetValue(Convert(a[i], type.GetElementType(), view), i);
                    return array;
                }
                if (IsList(type))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (JToken item in a)
                        list.Add(Convert(item, type.GetGenericArguments()[0], view));
                    return list;
                }
            }
            if (token is JObject o && !type.IsPrimitive && type != typeof(string))
            {
                object value = Create(type);
                FillDefaults(value, 1);
                foreach (JProperty p in o.Properties())
                    SetMember(value, p.Name, p.Value, view);
                return value;
            }
            return token.ToObject(type);
        }

        // "path#Type" inside the view, "@Res/Path" another view asset, or an asset path for other Object types.
        private static Object Reference(string text, Type type, View view)
        {
            bool inScene = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (!inScene)
                return Resources.Load(text.TrimStart('@'), type) ?? Named(type, text.TrimStart('@'));
            int hash = text.IndexOf('#');
            string path = hash >= 0 ? text.Substring(0, hash) : text;
            Type want = hash >= 0 ? FindType(text.Substring(hash + 1)) : type;
            GameObject go = path.StartsWith("@")
                ? Resources.Load(path.Substring(1), typeof(GameObject)) as GameObject
                : (path.Length == 0 ? view.root.transform : view.root.transform.Find(path))?.gameObject;
            Object found = go == null || want == null ? null
                : type == typeof(GameObject) ? go
                : want == typeof(GameObject) ? null
                : want == typeof(Transform) ? go.transform : go.GetComponent(want);
            if (found == null || !type.IsInstanceOfType(found))
            {
                Debug.LogWarning("View " + view.path + ": no " + type.Name + " at " + text);
                return null;
            }
            return found;
        }

        // An asset type without a file (a shader by name, a material): a new one with that name.
        private static Object Named(Type type, string name)
        {
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            var o = (Object)Activator.CreateInstance(type);
            o.name = name;
            return o;
        }

        // A null GameObject / Transform / component field gets a blank child named after the field,
        // with that component; a type already in the chain being filled is left null (no endless nesting).
        private static void AutoFill(Component c, List<Type> chain)
        {
            foreach (FieldInfo f in FieldsOf(c.GetType()))
            {
                Type t = f.FieldType;
                bool isGo = t == typeof(GameObject);
                bool isComponent = typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
                    && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
                if (!(isGo || isComponent) || !IsSerialized(f) || f.GetValue(c) as Object != null)
                    continue;
                if (isComponent && t != typeof(Transform) && chain.Exists(x => t.IsAssignableFrom(x)))
                    continue;
                var child = new GameObject(f.Name, true);
                Attach(child.transform, c.transform);
                object value = isGo ? child : t == typeof(Transform) ? child.transform : null;
                if (value == null)
                {
                    Component added = child.CreateComponent(t);
                    AutoFill(added, new List<Type>(chain) { t });
                    value = added;
                }
                f.SetValue(c, value);
            }
        }

        // ---- copies ---------------------------------------------------------------------------

        /// <summary>
        /// Object.Instantiate: a GameObject (or a component's GameObject) is copied with its whole tree,
        /// references into the tree pointing into the copy; other objects are copied shallowly.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool underParent)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Here an original that is not a GameObject or component is copied with
                // MemberwiseClone, so its lists and other reference fields are shared with the
                // original. Unity instead duplicates an asset's serialized data.
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject root = CopyTree(source, map, pairs);
            foreach ((Component from, Component to) in pairs)
                CopyFields(from, to, map);
            root.m_name = source.m_name + "(Clone)";
            if (underParent && parent != null)
            {
                Attach(root.transform, parent);
                GameObject.SetKeep(root, parent.gameObject.m_keep);
            }
            else if (source.transform.m_parent != null)
            {
                root.transform.localPosition = source.transform.position;
                root.transform.localRotation = source.transform.rotation;
            }
            EngineLoop.ActiveChanged(root, false);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.m_name, false) { layer = source.layer, tag = source.tag };
            go.m_activeSelf = source.m_activeSelf;
            Transform from = source.transform, to = go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[source] = go;
            map[from] = to;
            foreach (Component c in source.m_components)
            {
                if (c is Transform)
                    continue;
                Component copy = go.CreateComponent(c.GetType());
                if (c is Behaviour b)
                    ((Behaviour)copy).m_behaviourEnabled = b.m_behaviourEnabled;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in from.m_children)
                Attach(CopyTree(child.m_gameObject, map, pairs).transform, to);
            return go;
        }

        // Serialized fields deeply; the stand-ins' own private state too, when it is plain values.
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(from.GetType()))
            {
                if (IsSerialized(f))
                {
                    if (TryCopy(f.GetValue(from), f.FieldType, map, out object value))
                        f.SetValue(to, value);
                }
                else if (!f.IsInitOnly && f.DeclaringType.Assembly == typeof(Object).Assembly
                         && (f.FieldType.IsValueType || f.FieldType == typeof(string)))
                {
                    f.SetValue(to, f.GetValue(from));
                }
            }
        }

        private static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value is Object o && map.TryGetValue(o, out Object mapped))
                    result = mapped;
                return true;
            }
            if (type.IsValueType || type == typeof(string))
                return true;
            bool isList = IsList(type), isArray = type.IsArray && type.GetArrayRank() == 1;
            Type element = isList ? type.GetGenericArguments()[0] : isArray ? type.GetElementType() : null;
            if (element != null && (IsList(element) || element.IsArray))
                return false;
            if (value == null)
                return false;   // the copy keeps its own (never null) default
            if (element != null)
            {
                var items = (IList)value;
                IList copy = isList ? (IList)Activator.CreateInstance(type) : Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; ++i)
                {
                    if (!TryCopy(items[i], element, map, out object item))
                        return false;
                    if (isList) copy.Add(item); else copy[i] = item;
                }
                result = copy;
                return true;
            }
            if (!IsPlainClass(value.GetType()))
                return false;
            object plain = Create(value.GetType());
            foreach (FieldInfo f in FieldsOf(value.GetType()))
                if (IsSerialized(f) && TryCopy(f.GetValue(value), f.FieldType, map, out object v))
                    f.SetValue(plain, v);
            result = plain;
            return true;
        }
    }

    /// <summary>Unity's JSON: public and [SerializeField] fields, no properties; lists are replaced.</summary>
    public static class JsonUtility
    {
        private sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                Prefabs.FieldsOf(type).FindAll(f => Prefabs.IsSerialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    .ConvertAll(f => (MemberInfo)f);

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// This stub makes no check on the type, unlike Unity, whose FromJson throws an
        /// ArgumentException for types derived from MonoBehaviour or ScriptableObject.
        /// </summary>
        public static object FromJson(string json, Type type) => JsonConvert.DeserializeObject(json, type, s_settings);
    }
}
