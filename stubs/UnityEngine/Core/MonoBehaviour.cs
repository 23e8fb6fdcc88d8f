// Stand-in of the Unity engine: MonoBehaviour, the base of the game's scripts (real: coroutines, Invoke by name,
// print; the frame loop in StandInLoop calls Awake, OnEnable, Start, the updates, OnDisable and OnDestroy by name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Records whether a script has woken, raised OnEnable and started, and sends OnEnable or
    /// OnDisable to the frame loop when its enabled flag flips. It hands coroutines and delayed
    /// Invoke calls to that loop; a coroutine named by string is looked up on the class and its
    /// bases.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableRaised;
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        internal override void OnEnabledChanged()
        {
            if (m_Enabled)
            {
                if (m_Awoken && !m_EnableRaised && IsAlive(this) && m_GameObject != null && m_GameObject.activeInHierarchy)
                {
                    m_EnableRaised = true;
                    StandInLoop.Send(this, StandInLoop.Message.OnEnable);
                }
            }
            else if (m_EnableRaised)
            {
                m_EnableRaised = false;
                StandInLoop.Send(this, StandInLoop.Message.OnDisable);
            }
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || !IsAlive(this))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return StandInLoop.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null, false);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return StartCoroutine(methodName, value, true);
        }

        private Coroutine StartCoroutine(string methodName, object value, bool withValue)
        {
            MethodInfo method = null;
            for (Type t = GetType(); t != null && method == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length <= 1 && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                    {
                        method = m;
                        break;
                    }
                }
            }
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new object[] { withValue ? value : null } : null;
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            return StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) StandInLoop.StopCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            StandInLoop.StopCoroutines(this);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            StandInLoop.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            StandInLoop.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            StandInLoop.CancelInvokes(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
