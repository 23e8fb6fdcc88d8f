// Stand-in of the Unity engine: JsonUtility (real: Unity's rules — public and [SerializeField] instance fields,
// no properties, no dictionaries, [Serializable] classes nested, lists and arrays, enums as numbers, null strings,
// lists and nested classes written as empty values, ISerializationCallbackReceiver called — carried out by
// Newtonsoft.Json through a contract resolver).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Turns objects into JSON and back through one shared Newtonsoft.Json serializer. Its contract
    /// resolver chooses the fields to write, calls ISerializationCallbackReceiver before writing
    /// and after reading, and fills null lists, arrays and nested classes after reading. A
    /// thread-static counter rises and falls around each object written, so a null nested class is
    /// written as a new empty one only down to a set depth.
    /// </summary>
    public static class JsonUtility
    {
        // Nested classes are written as empty objects down to this depth, as Unity does.
        private const int DefaultsDepth = 7;

        private static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            DateParseHandling = DateParseHandling.None,
            Culture = CultureInfo.InvariantCulture
        });

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            Type t = obj.GetType();
            if (SerializationRules.IsPlainValue(t) || SerializationRules.ListElement(t) != null) return "{}";
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                s_Serializer.Serialize(writer, obj);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (typeof(Object).IsAssignableFrom(typeof(T)))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            if (string.IsNullOrEmpty(json)) return default(T);
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                    return s_Serializer.Deserialize<T>(reader);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // Fills null lists, arrays and nested classes after reading, as Unity never leaves them null.
        private static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in SerializationRules.Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type ft = f.FieldType;
                if (SerializationRules.ListElement(ft) != null)
                {
                    f.SetValue(target, EmptyList(ft));
                }
                else if (!ft.IsValueType && SerializationRules.IsComposite(ft) && depth < DefaultsDepth)
                {
                    object value = SerializationRules.CreateInstance(ft);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        private static object EmptyList(Type t)
        {
            return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t);
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            [ThreadStatic]
            internal static int t_Depth;

            protected override JsonContract CreateContract(Type objectType)
            {
                if (SerializationRules.IsCompositeShape(objectType))
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.OnSerializingCallbacks.Insert(0, (o, context) =>
                {
                    t_Depth++;
                    ISerializationCallbackReceiver receiver = o as ISerializationCallbackReceiver;
                    if (receiver != null) receiver.OnBeforeSerialize();
                });
                contract.OnSerializedCallbacks.Add((o, context) => t_Depth--);
                contract.OnDeserializedCallbacks.Add((o, context) =>
                {
                    FillDefaults(o, 0);
                    ISerializationCallbackReceiver receiver = o as ISerializationCallbackReceiver;
                    if (receiver != null) receiver.OnAfterDeserialize();
                });
                if (contract.DefaultCreator == null || contract.DefaultCreatorNonPublic)
                {
                    contract.DefaultCreator = () => SerializationRules.CreateInstance(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            // The serialized fields, object references left out (Unity writes only their instance ids).
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                Dictionary<string, int> index = new Dictionary<string, int>();
                List<MemberInfo> members = new List<MemberInfo>();
                foreach (FieldInfo f in SerializationRules.Fields(objectType))
                {
                    Type element = SerializationRules.ListElement(f.FieldType);
                    if (SerializationRules.IsObjectReference(element ?? f.FieldType)) continue;
                    int at;
                    if (index.TryGetValue(f.Name, out at))
                    {
                        members[at] = f;
                        continue;
                    }
                    index[f.Name] = members.Count;
                    members.Add(f);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                FieldInfo field = (FieldInfo)member;
                property.PropertyName = field.Name;
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                property.ValueProvider = new FieldValueProvider(field);
                return property;
            }
        }

        // Reads and writes one field; a null string, list or nested class is written as an empty one.
        private sealed class FieldValueProvider : IValueProvider
        {
            private readonly FieldInfo m_Field;

            internal FieldValueProvider(FieldInfo field)
            {
                m_Field = field;
            }

            public object GetValue(object target)
            {
                object value = m_Field.GetValue(target);
                if (value != null) return value;
                Type ft = m_Field.FieldType;
                if (ft == typeof(string)) return string.Empty;
                if (SerializationRules.ListElement(ft) != null) return EmptyList(ft);
                if (!ft.IsValueType && SerializationRules.IsComposite(ft) && UnityContractResolver.t_Depth < DefaultsDepth)
                    return SerializationRules.CreateInstance(ft);
                return null;
            }

            public void SetValue(object target, object value)
            {
                m_Field.SetValue(target, value);
            }
        }
    }
}
