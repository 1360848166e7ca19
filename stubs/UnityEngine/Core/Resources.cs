// Stand-in for UnityEngine.Resources: loads data assets from JSON files under the program's Resources folder
// (copied from src/Resources), and objects the host builds in code and registers by name (prefabs).
// A JSON asset is an object of the asset's serialized fields, with "$type" naming its class where the caller's
// type is a base class; a string where an asset reference is expected is the Resources path of that asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        /// <summary>The folder the JSON assets are read from.</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Host-facing: makes an object built in code loadable by name, as a prefab in a Resources folder is.</summary>
        public static void Register(string path, Object obj) => _registered[path] = obj;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (_registered.TryGetValue(path, out Object reg) && reg) return Cast(reg, type);
            if (_loaded.TryGetValue(path, out Object done) && done) return Cast(done, type);
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file)) return null;
            Object asset = ReadAsset(JObject.Parse(File.ReadAllText(file)), type, path);
            return Cast(asset, type);
        }

        internal static void ResetCache() { _loaded.Clear(); _registered.Clear(); }

        static Object Cast(Object o, Type type)
        {
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static Object ReadAsset(JObject json, Type type, string path)
        {
            Type actual = type;
            if (json.TryGetValue("$type", out JToken tn)) actual = Cloner.FindType((string)tn) ?? type;
            if (!typeof(ScriptableObject).IsAssignableFrom(actual) || actual.IsAbstract)
                throw new InvalidDataException($"Resource '{path}' does not name a ScriptableObject class ({actual.Name}).");
            var asset = (ScriptableObject)Activator.CreateInstance(actual, true);
            asset.name = path == null ? actual.Name : Path.GetFileName(path);
            if (path != null) _loaded[path] = asset;
            using (JsonReader reader = json.CreateReader()) Serializer.Populate(reader, asset);
            asset.Created();
            return asset;
        }

        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Converters = { new AssetReferenceConverter() },
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        });

        /// <summary>The game's types read their serialized fields; the stand-ins' types use their own contracts.</summary>
        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (objectType.Assembly == typeof(Object).Assembly && !typeof(Object).IsAssignableFrom(objectType)) return base.GetSerializableMembers(objectType);
                return Cloner.CopiedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo) { p.Readable = true; p.Writable = true; }
                return p;
            }
        }

        /// <summary>A reference to another asset: its Resources path, or the asset written inline.</summary>
        class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.String) return Load((string)token, objectType);
                if (token is JObject o) return ReadAsset(o, objectType, null);
                return null;
            }
        }
    }
}
