// Stand-in of the Unity engine: Component, the base of everything attached to a GameObject (real: gameObject,
// transform, tag, name and the GetComponent family, which ask the GameObject).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_BeingDestroyed;

        /// <summary>
        /// After the component is destroyed, these members still reach its GameObject here, whereas
        /// Unity throws MissingReferenceException on them.
        /// </summary>
        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }

        public string tag
        {
            get { return m_GameObject == null ? null : m_GameObject.tag; }
            set { if (m_GameObject != null) m_GameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject == null ? default(T) : m_GameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject == null ? default(T) : m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type t, bool includeInactive)
        {
            return m_GameObject == null ? null : m_GameObject.GetComponentInChildren(t, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject == null ? new T[0] : m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }
}
