// Stand-in of the Unity engine: GameObject (real: components, AddComponent running Awake/OnEnable at once,
// RequireComponent, SetActive with the OnEnable/OnDisable cascade, activeSelf/activeInHierarchy, tag, layer,
// the GetComponent family, the scene each root belongs to, destruction with OnDisable/OnDestroy).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every live GameObject, in creation order.
        private static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal int m_SceneHandle;
        internal bool m_BeingDestroyed;
        private Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        private GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_SceneHandle = SceneManager.CreationSceneHandle;
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            s_All.Add(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is kept here, while Unity throws when the tag is not defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any value is kept here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        // The obsolete form of activeInHierarchy / SetActive.
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            // A call on a destroyed object is silently ignored here, whereas Unity throws
            // MissingReferenceException.
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) ActivateHierarchy(this);
            else DeactivateHierarchy(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            // A destroyed GameObject gives null here without any message, whereas Unity throws
            // MissingReferenceException.
            if (m_Destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                    ReplaceTransformWithRect();
                return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            // Only the first type named by each RequireComponent is added here, while Unity adds
            // every type the attribute names, up to three.
            foreach (RequireComponent req in (RequireComponent[])componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            }
            Component c = Attach(componentType);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy)
                StandInLoop.Activate(mb);
            return c;
        }

        // Creates and attaches a component without any message.
        internal Component Attach(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) StandInLoop.Register(mb);
            return c;
        }

        private void ReplaceTransformWithRect()
        {
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = rt;
            }
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T && IsAlive(c)) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && IsAlive(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Hierarchy(this, includeInactive))
            {
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Hierarchy(this, includeInactive))
                foreach (Component c in go.m_Components)
                    if (c is T && IsAlive(c)) list.Add((T)(object)c);
            return list.ToArray();
        }

        // The object and its descendants, depth first; without includeInactive only those active in the hierarchy.
        private static IEnumerable<GameObject> Hierarchy(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeInHierarchy) yield break;
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(root.m_Transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.m_ActiveSelf) continue;
                yield return go;
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                    stack.Push(t.m_Children[i]);
            }
        }

        // ---- primitives ----

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // This method assigns no mesh, while Unity fills the MeshFilter with the shape's
            // built-in mesh and gives the renderer its default material.
            GameObject go = new GameObject(type.ToString());
            // The mesh, renderer and collider types are other stand-ins; each is added when it exists.
            go.AddIfExists("UnityEngine.MeshFilter");
            go.AddIfExists("UnityEngine.MeshRenderer");
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddIfExists("UnityEngine.SphereCollider"); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: go.AddIfExists("UnityEngine.CapsuleCollider"); break;
                case PrimitiveType.Cube: go.AddIfExists("UnityEngine.BoxCollider"); break;
                default: go.AddIfExists("UnityEngine.MeshCollider"); break;
            }
            return go;
        }

        private void AddIfExists(string typeName)
        {
            Type t = typeof(GameObject).Assembly.GetType(typeName);
            if (t != null) AddComponent(t);
        }

        // ---- engine side ----

        internal static List<GameObject> Snapshot()
        {
            return new List<GameObject>(s_All);
        }

        // The live list itself, for reading only.
        internal static List<GameObject> All { get { return s_All; } }

        // Awake (once) and OnEnable for every script now active in the hierarchy under root.
        internal static void ActivateHierarchy(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root, false))
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && go.activeInHierarchy) StandInLoop.Activate(mb);
                }
            }
        }

        // OnDisable for every script that was enabled under root; their coroutines stop.
        internal static void DeactivateHierarchy(GameObject root)
        {
            List<GameObject> all = new List<GameObject>(Hierarchy(root, true));
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    StandInLoop.StopCoroutines(mb);
                    if (mb.m_EnableRaised)
                    {
                        mb.m_EnableRaised = false;
                        StandInLoop.Send(mb, StandInLoop.Message.OnDisable);
                    }
                }
            }
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, source.m_Transform is RectTransform);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.isStatic = source.isStatic;
            clone.hideFlags = source.hideFlags;
            map[source] = clone;
            Transform st = source.m_Transform;
            Transform ct = clone.m_Transform;
            ct.CopyLocalFrom(st);
            map[st] = ct;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || !IsAlive(c)) continue;
                Component cc = clone.Attach(c.GetType());
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                cc.hideFlags = c.hideFlags;
                map[c] = cc;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject childClone = CloneHierarchy(child.m_GameObject, map);
                childClone.m_Transform.m_Parent = ct;
                ct.m_Children.Add(childClone.m_Transform);
            }
            return clone;
        }

        internal static void DestroyGameObject(GameObject root)
        {
            if (root.m_BeingDestroyed) return;
            List<GameObject> all = new List<GameObject>(Hierarchy(root, true));
            foreach (GameObject go in all) go.m_BeingDestroyed = true;
            if (root.activeInHierarchy) DeactivateHierarchy(root);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        StandInLoop.StopCoroutines(mb);
                        if (mb.m_Awoken && !mb.m_Destroyed) StandInLoop.Send(mb, StandInLoop.Message.OnDestroy);
                    }
                }
            }
            Transform rt = root.m_Transform;
            if (rt.m_Parent != null)
            {
                rt.m_Parent.m_Children.Remove(rt);
                rt.m_Parent = null;
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) StandInLoop.Forget(mb);
                }
                go.m_Destroyed = true;
                s_All.Remove(go);
            }
        }

        /// <summary>
        /// Nothing here stops a Transform, or a component that another one requires, from being
        /// destroyed, while Unity refuses both with an error.
        /// </summary>
        internal static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (c.m_BeingDestroyed || (c.m_GameObject != null && c.m_GameObject.m_BeingDestroyed)) return;
            c.m_BeingDestroyed = true;
            if (mb != null)
            {
                StandInLoop.StopCoroutines(mb);
                if (mb.m_EnableRaised)
                {
                    mb.m_EnableRaised = false;
                    StandInLoop.Send(mb, StandInLoop.Message.OnDisable);
                }
                if (mb.m_Awoken && !mb.m_Destroyed) StandInLoop.Send(mb, StandInLoop.Message.OnDestroy);
                StandInLoop.Forget(mb);
            }
            c.m_Destroyed = true;
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
        }

        // Marks every object destroyed without any message (StandInLoop.Reset).
        internal static void ForgetAll()
        {
            foreach (GameObject go in s_All)
            {
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            s_All.Clear();
        }
    }
}
