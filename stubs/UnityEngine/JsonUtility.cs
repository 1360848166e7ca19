// Stand-in for UnityEngine.JsonUtility: Unity's serialized fields written and read by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, obj.GetType(), UnityFieldContractResolver.Settings);
        }

        /// <summary>Null or empty text gives default(T); malformed text throws ArgumentException, as Unity's.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }

            try
            {
                // Unity's FromJson throws ArgumentException when T is a MonoBehaviour or
                // ScriptableObject type. This stub has no such check and hands any T to
                // Newtonsoft.
                return JsonConvert.DeserializeObject<T>(json, UnityFieldContractResolver.Settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, nameof(json), e);
            }
        }
    }

    /// <summary>
    /// Unity's serialization rules for Newtonsoft.Json: instance fields only, public or
    /// [SerializeField], not [NonSerialized], readonly or const; references to UnityEngine.Object
    /// are left out. Objects are made without running a constructor when none is parameterless.
    /// Shared with the Easy Save stand-in.
    /// </summary>
    internal sealed class UnityFieldContractResolver : DefaultContractResolver
    {
        public static readonly UnityFieldContractResolver Instance = new UnityFieldContractResolver();

        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = Instance,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            FloatFormatHandling = FloatFormatHandling.Symbol,
            DateParseHandling = DateParseHandling.None,
            ReferenceLoopHandling = ReferenceLoopHandling.Error,
        };

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && !objectType.IsAbstract
                && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }

            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = new List<JsonProperty>();
            var names = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field) || !names.Add(field.Name))
                    {
                        continue;
                    }

                    JsonProperty property = CreateProperty(field, memberSerialization);
                    property.PropertyName = field.Name;
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    properties.Add(property);
                }
            }

            return properties;
        }

        static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }

            // Unity's JsonUtility writes a UnityEngine.Object reference as its instance ID. This
            // stub leaves such fields out of the JSON entirely.
            if (typeof(Object).IsAssignableFrom(field.FieldType))
            {
                return false;
            }

            // Unity serializes a field of a custom class only when that class is marked
            // [Serializable], and it skips dictionaries. This stub checks neither, so Newtonsoft
            // writes both.
            return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
        }
    }
}
