// Stand-in of the Unity engine: Unity's serialization rules (not a Unity type), shared by Instantiate and
// JsonUtility. A field is serialized when it is an instance field, not [NonSerialized], and either public or
// [SerializeField] (in the game's classes; in the engine stand-in's own classes every field counts), and of a
// serializable kind: primitive, enum, string, UnityEngine.Object reference, a [Serializable] struct or class (or one
// of the stand-in's), or an array/List<T> of those. Dictionaries, interfaces, delegates and other System types are
// not serialized.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        internal const int MaxDepth = 10;

        private static readonly Assembly s_Engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
        private static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();

        // The serialized fields of a type, base class first. The engine's own object model (Object, Component,
        // Behaviour, MonoBehaviour) and System base classes are left out.
        internal static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> list;
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out list)) return list;
            }
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && !IsStopType(t); t = t.BaseType) chain.Add(t);
            list = new List<FieldInfo>();
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                Type t = chain[i];
                bool engine = t.Assembly == s_Engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engine)
                    {
                        if (f.IsInitOnly) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    }
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            lock (s_Fields)
            {
                s_Fields[type] = list;
            }
            return list;
        }

        private static bool IsStopType(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ValueType) || IsSystemType(t);
        }

        private static bool IsSystemType(Type t)
        {
            string ns = t.Namespace;
            return ns != null && (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal));
        }

        internal static bool IsPlainValue(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        }

        internal static bool IsObjectReference(Type t)
        {
            return typeof(Object).IsAssignableFrom(t);
        }

        internal static Type ListElement(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        // A struct or class whose own fields are serialized (not a collection, not a System type).
        internal static bool IsComposite(Type t)
        {
            return IsCompositeShape(t) && (t.Assembly == s_Engine || t.IsDefined(typeof(SerializableAttribute), false));
        }

        // The same without the [Serializable] mark, which Unity asks only of nested types.
        internal static bool IsCompositeShape(Type t)
        {
            if (IsPlainValue(t) || IsObjectReference(t) || ListElement(t) != null) return false;
            if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericTypeDefinition || IsSystemType(t)) return false;
            return t.IsValueType || t.IsClass;
        }

        internal static bool IsSerializable(Type t)
        {
            bool result;
            lock (s_Serializable)
            {
                if (s_Serializable.TryGetValue(t, out result)) return result;
            }
            Type element = ListElement(t);
            if (element != null)
                result = ListElement(element) == null && (IsPlainValue(element) || IsObjectReference(element) || IsComposite(element));
            else
                result = IsPlainValue(t) || IsObjectReference(t) || IsComposite(t);
            lock (s_Serializable)
            {
                s_Serializable[t] = result;
            }
            return result;
        }

        internal static object CreateInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- Instantiate: copying a component's serialized state ----

        // Copies the serialized fields of from into to; references to objects of the copied hierarchy go to
        // their copies.
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            CopyFields(from, to, map, 0);
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            ISerializationCallbackReceiver before = from as ISerializationCallbackReceiver;
            if (before != null) Callback(before.OnBeforeSerialize);
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
            ISerializationCallbackReceiver after = to as ISerializationCallbackReceiver;
            if (after != null) Callback(after.OnAfterDeserialize);
        }

        private static void Callback(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null)
            {
                Object copy;
                return map.TryGetValue(o, out copy) ? copy : o;
            }
            Type t = value.GetType();
            if (t.IsValueType) return value;
            if (IsPlainValue(t)) return value;
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) array.SetValue(CloneValue(source.GetValue(i), map, depth + 1), i);
                return array;
            }
            if (ListElement(t) != null)
            {
                IList source = (IList)value;
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in source) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (depth >= MaxDepth) return null;
            object clone = CreateInstance(t);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }
    }
}
