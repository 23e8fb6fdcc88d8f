// Stand-in of the Unity engine: UnityEventBase (real: keeps the runtime listeners that Invoke calls in order).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void AddDelegate(Delegate call)
        {
            if (call != null)
                m_Listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        // A copy, so that a listener may add or remove listeners while the event runs.
        protected List<Delegate> Snapshot()
        {
            return new List<Delegate>(m_Listeners);
        }
    }
}
