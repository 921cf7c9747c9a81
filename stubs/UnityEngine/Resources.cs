// Stand-in for the game engine's asset loading and serialized-field handling.
// Assets are JSON files under Resources/ beside the program; prefabs come from the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // Each path loads once: the same instance comes back every time.
        public static Object Load(string path, Type type)
        {
            path = path.Trim('/');
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (!Engine.prefabs.TryGetValue(path, out var prefab)) return null;
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            if (cache.TryGetValue(path, out var loaded)) return type.IsInstanceOfType(loaded) ? loaded : null;
            var file = Path.Combine(Root, path + ".json");
            if (path == "" || !File.Exists(file)) return null;
            var asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(path);
            cache[path] = asset;
            using (var json = JsonDocument.Parse(File.ReadAllText(file))) Serialization.Fill(asset, json.RootElement);
            return asset;
        }

        // Sorted by name.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories)
                .OrderBy(f => Path.GetFileNameWithoutExtension(f), StringComparer.Ordinal)
                .Select(f => Load<T>(Path.GetRelativePath(Root, f)[..^5].Replace('\\', '/')))
                .Where(a => a != null).ToArray();
        }
    }

    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        // Public and [SerializeField] fields, base classes' too; the stand-in's own types keep all their state.
        internal static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                        list.Add(f);
            return fields[type] = list.ToArray();
        }

        // As the engine's serializer: a serialized string, array, list or plain class is never null.
        internal static void Defaults(object target)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var type = f.FieldType;
                if (type == typeof(string)) f.SetValue(target, "");
                else if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null
                         && (type.IsGenericType || type.IsDefined(typeof(SerializableAttribute))))
                    f.SetValue(target, Activator.CreateInstance(type));
            }
        }

        internal static FieldInfo Field(Type type, string name)
            => Fields(type).FirstOrDefault(f => f.Name == name) ?? throw new MissingFieldException(type.Name, name);

        // Instantiate: references into the cloned tree point at the clones, others are kept.
        internal static void Copy(object from, object to, Dictionary<Object, Object> map)
        {
            // Every field that Fields returns is copied, whether or not its type is serializable.
            // A Dictionary field therefore ends up as the same instance in both original and
            // clone, whereas Unity's Instantiate copies only serialized data.
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Map(item, map));
                    return newList;
                default: return value;
            }
        }

        // Resources: fields by name, enums by name, a resource path where an object is expected.
        internal static void Fill(object target, JsonElement json)
        {
            foreach (var f in Fields(target.GetType()))
                if (json.TryGetProperty(f.Name, out var value)) f.SetValue(target, Read(value, f.FieldType));
        }

        static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(int)) return json.GetInt32();
            if (type == typeof(float)) return json.GetSingle();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum) return Enum.Parse(type, json.GetString());
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(json.GetString(), type);
            if (type.IsArray)
            {
                var items = json.EnumerateArray().ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Read(items[i], type.GetElementType()), i);
                return array;
            }
            var nested = Activator.CreateInstance(type);
            Fill(nested, json);
            return nested;
        }
    }
}
