// Stand-in of the Unity engine: UnityEngine.Object, the base of every engine object (real: names, instance ids,
// Unity's null rules, Instantiate copying a whole hierarchy, Destroy at the end of the frame, DontDestroyOnLoad,
// FindObjectOfType(s) over the live, active objects).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Gives each object a rising instance id and treats a destroyed object as equal to null.
    /// Instantiate copies an asset field by field, or copies a whole GameObject hierarchy. Destroy
    /// is handed to the frame loop, while DestroyImmediate acts at once. The find methods walk
    /// every GameObject's components; FindAll also reads a weakly held asset list, which drops
    /// collected entries whenever it reaches its limit.
    /// </summary>
    public class Object
    {
        private static int s_NextInstanceId;
        // Objects that are neither GameObjects nor components (assets: materials, bundles, text assets...), kept weakly
        // so that Resources.FindObjectsOfTypeAll can list them.
        private static readonly List<WeakReference<Object>> s_Assets = new List<WeakReference<Object>>();
        private static int s_AssetsPruneAt = 256;

        private int m_InstanceId;
        private string m_Name;
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceId = ++s_NextInstanceId;
            if (!(this is GameObject) && !(this is Component))
                RegisterAsset(this);
        }

        public string name
        {
            get
            {
                Component c = this as Component;
                if (c != null && c.m_GameObject != null) return c.m_GameObject.name;
                return m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && c.m_GameObject != null) c.m_GameObject.name = value;
                else m_Name = value;
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString()
        {
            if (!IsAlive(this)) return "null";
            return name + " (" + GetType().FullName + ")";
        }

        // ---- Unity's null rules: a destroyed object equals null ----

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        private static bool CompareBaseObjects(Object x, Object y)
        {
            bool xNull = !IsAlive(x);
            bool yNull = !IsAlive(y);
            if (xNull && yNull) return true;
            if (xNull || yNull) return false;
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return InstantiateCore(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)InstantiateCore(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)InstantiateCore(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)InstantiateCore(original, parent, true, position, rotation);
        }

        private static Object InstantiateCore(Object original, Transform parent, bool worldPlaced, Vector3? position, Quaternion? rotation)
        {
            if (!IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject sourceRoot = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceRoot == null && sourceComponent != null) sourceRoot = sourceComponent.m_GameObject;

            if (sourceRoot == null)
            {
                Object copy = original.CloneAsset();
                copy.m_InstanceId = ++s_NextInstanceId;
                copy.m_Destroyed = false;
                copy.m_Name = original.m_Name + "(Clone)";
                RegisterAsset(copy);
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject cloneRoot = GameObject.CloneHierarchy(sourceRoot, map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                    SerializationRules.CopyFields(from, pair.Value, map);
            }
            cloneRoot.name = sourceRoot.name + "(Clone)";

            Transform t = cloneRoot.transform;
            Transform src = sourceRoot.transform;
            if (parent != null)
            {
                t.SetParentCore(parent, false, false);
            }
            if (worldPlaced)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null)
            {
                t.position = src.position;
                t.rotation = src.rotation;
            }

            if (cloneRoot.activeInHierarchy)
                GameObject.ActivateHierarchy(cloneRoot);

            Object result;
            map.TryGetValue(original, out result);
            return result;
        }

        // The copy Instantiate makes of an asset (material, texture...): its fields, with its own arrays, lists,
        // dictionaries and sets. An asset stand-in that holds more state may override it.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            for (Type t = GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    if (value == null) continue;
                    Type vt = value.GetType();
                    if (value is Array)
                    {
                        f.SetValue(copy, ((Array)value).Clone());
                    }
                    else if (vt.IsGenericType)
                    {
                        Type def = vt.GetGenericTypeDefinition();
                        Type[] args = vt.GetGenericArguments();
                        Type source = null;
                        if (def == typeof(List<>) || def == typeof(HashSet<>)) source = typeof(IEnumerable<>).MakeGenericType(args);
                        else if (def == typeof(Dictionary<,>)) source = typeof(IDictionary<,>).MakeGenericType(args);
                        if (source != null) f.SetValue(copy, vt.GetConstructor(new Type[] { source }).Invoke(new object[] { value }));
                    }
                }
            }
            return copy;
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            StandInLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored here, so an asset is marked destroyed either way,
            // whereas Unity refuses to destroy an asset unless it is true.
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!IsAlive(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                GameObject.DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform && c.m_GameObject != null)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
                    return;
                }
                GameObject.DestroyComponent(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target)) return;
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (go == null && c != null) go = c.m_GameObject;
            if (go == null) return;
            if (go.transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_SceneHandle = SceneManager.DontDestroyOnLoadHandle;
        }

        // ---- Find ----

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindLive(type, true))
                return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in FindLive(typeof(T), true))
                return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in FindLive(typeof(T), false))
                list.Add((T)o);
            return list.ToArray();
        }

        // The live objects of a type on active GameObjects, in creation order.
        internal static IEnumerable<Object> FindLive(Type type, bool firstOnly)
        {
            if (type == null) yield break;
            List<GameObject> all = GameObject.All;
            for (int i = 0; i < all.Count; i++)
            {
                GameObject go = all[i];
                if (!IsAlive(go) || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    if (firstOnly) yield break;
                    continue;
                }
                for (int j = 0; j < go.m_Components.Count; j++)
                {
                    Component c = go.m_Components[j];
                    if (IsAlive(c) && type.IsInstanceOfType(c))
                    {
                        yield return c;
                        if (firstOnly) yield break;
                    }
                }
            }
        }

        // ---- assets registry (weak) ----

        private static void RegisterAsset(Object o)
        {
            if (s_Assets.Count >= s_AssetsPruneAt)
            {
                Object alive;
                s_Assets.RemoveAll(w => !w.TryGetTarget(out alive));
                s_AssetsPruneAt = Math.Max(256, s_Assets.Count * 2);
            }
            s_Assets.Add(new WeakReference<Object>(o));
        }

        // Every live object of a type, active or not, assets included (Resources.FindObjectsOfTypeAll).
        internal static List<Object> FindAll(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in GameObject.Snapshot())
            {
                if (!IsAlive(go)) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_Components)
                    if (IsAlive(c) && type.IsInstanceOfType(c)) list.Add(c);
            }
            foreach (WeakReference<Object> w in s_Assets)
            {
                Object o;
                if (w.TryGetTarget(out o) && IsAlive(o) && type.IsInstanceOfType(o)) list.Add(o);
            }
            return list;
        }
    }
}
