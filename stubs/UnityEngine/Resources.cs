// Stand-in for Unity's Resources and prefab serialization: prefabs and settings are JSON files under Resources/,
// art and sound are blank placeholder files (DESIGN.md, "Prefabs and settings as data").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Reads assets from files in a Resources folder beside the program rather than from Unity's
    /// built assets. A .json file becomes a prefab or object built by Prefabs. A .png or .wav file
    /// gives only a named blank texture, sprite or clip with no pixel or sample data. Loaded assets
    /// are cached per file, and a sprite is cached under its own key, so a picture loaded as a
    /// Sprite and as a Texture2D gives two separate objects.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] extensions = { ".json", ".png", ".wav" };

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            var file = extensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            if (file == null)
            {
                return null;
            }
            var key = file + (type == typeof(Sprite) ? "|sprite" : string.Empty);
            if (!loaded.TryGetValue(key, out var asset))
            {
                asset = loaded[key] = Read(file, type);
            }
            if (asset is GameObject go && type != typeof(GameObject) && type != typeof(Object))
            {
                return go.GetComponent(type);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// Loads at once, so the request already holds its asset, unlike Unity, which loads in the
        /// background and fills the request later.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type) };

        /// <summary>Every asset of the type in the folder and its subfolders.</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
            {
                return new Object[0];
            }
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f)
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null))
                .Select(p => Load(p, type)).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// Only drops the cached entries, so a later Load builds a new object from the file;
        /// nothing else is released.
        /// </summary>
        public static void UnloadAsset(Object asset)
        {
            foreach (var key in loaded.Where(p => ReferenceEquals(p.Value, asset)).Select(p => p.Key).ToArray())
            {
                loaded.Remove(key);
            }
        }

        internal static void Forget() => loaded.Clear();

        static Object Read(string file, Type type)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".wav":
                    return new AudioClip { name = name };
                case ".png":
                    var texture = new Texture2D { name = name };
                    return type == typeof(Sprite) ? Sprite.Blank(name, texture) : texture;
            }
            using (var json = JsonDocument.Parse(File.ReadAllText(file)))
            {
                var asset = Prefabs.Build(json.RootElement);
                if (asset.name == string.Empty)
                {
                    asset.name = name;
                }
                return asset;
            }
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>Builds prefab templates from their JSON and copies objects as Instantiate does.</summary>
    static class Prefabs
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Unity reads prefabs from its own serialized asset format, while here the object tree is
        /// built from JSON. Component fields are set only after every object exists, so a "#path"
        /// value can point at any object in the prefab.
        /// </summary>
        internal static Object Build(JsonElement json)
        {
            var pending = new List<(object, JsonElement)>();
            if (!json.TryGetProperty("components", out _) && !json.TryGetProperty("children", out _))
            {
                var asset = (Object)Activator.CreateInstance(FindType(json.GetProperty("type").GetString()));
                SetFields(asset, json, null);
                return asset;
            }
            var root = BuildObject(json, null, pending);
            foreach (var (target, fields) in pending)
            {
                SetFields(target, fields, root);
            }
            return root;
        }

        static GameObject BuildObject(JsonElement json, Transform parent, List<(object, JsonElement)> pending)
        {
            var go = new GameObject(json.TryGetProperty("name", out var name) ? name.GetString() : string.Empty, true);
            if (json.TryGetProperty("active", out var active))
            {
                go.SetActive(active.GetBoolean());
            }
            go.transform.Attach(parent);
            if (json.TryGetProperty("components", out var components))
            {
                foreach (var component in components.EnumerateArray())
                {
                    var type = FindType(component.GetProperty("type").GetString());
                    pending.Add((go.transform.GetType() == type ? go.transform : go.AttachComponent(type), component));
                }
            }
            if (json.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray())
                {
                    BuildObject(child, go.transform, pending);
                }
            }
            return go;
        }

        static void SetFields(object target, JsonElement json, GameObject root)
        {
            foreach (var property in json.EnumerateObject().Where(p => p.Name != "type"))
            {
                var type = target.GetType();
                var field = Hierarchy(type).Select(t => t.GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)).FirstOrDefault(f => f != null);
                if (field != null)
                {
                    field.SetValue(target, Read(property.Value, field.FieldType, root));
                    continue;
                }
                var setter = type.GetProperty(property.Name) ?? throw new MissingFieldException(type.FullName, property.Name);
                setter.SetValue(target, Read(property.Value, setter.PropertyType, root));
            }
        }

        static object Read(JsonElement value, Type type, GameObject root)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    var text = value.GetString();
                    if (text.StartsWith("@"))
                    {
                        return Resources.Load(text.Substring(1), type) ?? throw new FileNotFoundException("No asset at " + text);
                    }
                    if (text.StartsWith("#") && root != null)
                    {
                        var target = text == "#" ? root.transform : root.transform.Find(text.Substring(1)) ?? throw new ArgumentException("No object at " + text);
                        return type == typeof(GameObject) ? target.gameObject : (object)target.gameObject.GetComponent(type);
                    }
                    return type.IsEnum ? Enum.Parse(type, text) : text;
                case JsonValueKind.Array:
                    var items = value.EnumerateArray().Select(v => Read(v, type.GetElementType(), root)).ToArray();
                    var array = Array.CreateInstance(type.GetElementType(), items.Length);
                    Array.Copy(items, array, items.Length);
                    return array;
                case JsonValueKind.Object:
                    var instance = Activator.CreateInstance(type);
                    SetFields(instance, value, root);
                    return instance;
                default:
                    return value.Deserialize(type);
            }
        }

        static IEnumerable<Type> Hierarchy(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                yield return t;
            }
        }

        static Type FindType(string fullName)
        {
            if (!types.TryGetValue(fullName, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
                if (type == null)
                {
                    foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    {
                        type = Assembly.Load(AssemblyName.GetAssemblyName(dll)).GetType(fullName);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
                types[fullName] = type ?? throw new TypeLoadException("No type " + fullName);
            }
            return type;
        }

        /// <summary>The fields Unity would serialize: public or [SerializeField], not readonly, not delegates.</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            if (!serialized.TryGetValue(type, out var fields))
            {
                fields = serialized[type] = Hierarchy(type)
                    .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    .ToArray();
            }
            return fields;
        }

        static void CopyFields(object source, object target, Dictionary<object, Object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, Copy(field.GetValue(source), map));
            }
        }

        static object Copy(object value, Dictionary<object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(Copy(array.GetValue(i), map), i);
                    }
                    return copy;
            }
            var type = value.GetType();
            if (type.IsValueType || type == typeof(string) || !type.IsDefined(typeof(SerializableAttribute), false))
            {
                return value;
            }
            var instance = Activator.CreateInstance(type);
            CopyFields(value, instance, map);
            return instance;
        }

        /// <summary>Copies an object and its children into the world, then wakes them as Instantiate does.</summary>
        internal static GameObject Clone(GameObject source, Transform parent, bool worldPositionStays, out Dictionary<object, Object> map)
        {
            map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(source, null, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToArray())
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            var copies = map.Values.OfType<GameObject>().ToArray();
            foreach (var go in copies)
            {
                go.template = false;
                go.components.ForEach(Player.Register);
            }
            var world = source.transform.position;
            copy.transform.Attach(parent);
            if (worldPositionStays)
            {
                copy.transform.position = world;
            }
            Player.Activate(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, Object> map)
        {
            var copy = new GameObject(source.name, true);
            map[source] = copy;
            copy.SetActive(source.activeSelf);
            foreach (var component in source.components.Where(c => !c.destroyed))
            {
                map[component] = component.GetType() == typeof(Transform) ? copy.transform : copy.AttachComponent(component.GetType());
            }
            copy.transform.Attach(parent);
            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }
    }
}
