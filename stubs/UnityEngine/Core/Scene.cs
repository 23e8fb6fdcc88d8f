// Stand-in of the Unity engine: Scene, a handle on a loaded scene (real: name, whether it is valid and
// its root GameObjects).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Reads the scene's name and validity from SceneManager by handle; its roots are parentless
    /// GameObjects carrying the same handle.
    /// </summary>
    public struct Scene
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        internal int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get
            {
                SceneManager.SceneData data = SceneManager.Find(m_Handle);
                return data == null ? null : data.name;
            }
        }

        public bool IsValid()
        {
            return SceneManager.Find(m_Handle) != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            if (!IsValid())
                throw new ArgumentException("The scene is invalid.");
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in GameObject.Snapshot())
                if (go.transform.m_Parent == null && go.m_SceneHandle == m_Handle) roots.Add(go);
            return roots.ToArray();
        }
    }
}
