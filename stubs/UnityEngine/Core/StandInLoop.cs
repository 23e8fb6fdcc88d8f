// Stand-in of the Unity engine: the player's frame loop (not a Unity type). Real: RunFrames runs whole frames —
// Start before a script's first update, FixedUpdate steps, Update, Invoke calls, coroutines, LateUpdate,
// end-of-frame coroutines, then the objects Destroy asked for and the scene loads asked for. Script messages are
// found by name (any visibility, inherited or overridden). An exception in a script is logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandInLoop
    {
        internal enum Message
        {
            Awake,
            OnEnable,
            Start,
            FixedUpdate,
            Update,
            LateUpdate,
            OnDisable,
            OnDestroy,
            OnApplicationQuit
        }

        private enum Phase
        {
            Idle,
            Frame,
            EndOfFrame
        }

        private sealed class InvokeCall
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
        }

        private sealed class PendingDestroy
        {
            internal Object target;
            internal float due;
        }

        private static readonly int s_MessageCount = Enum.GetValues(typeof(Message)).Length;
        private static readonly Dictionary<Type, MethodInfo[]> s_Messages = new Dictionary<Type, MethodInfo[]>();

        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
        private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

        private static Phase s_Phase;
        private static bool s_Running;
        private static bool s_QuitDone;
        private static int s_FixedStep;
        private static float s_FixedAccumulator;

        /// <summary>Set by Application.Quit: RunFrames stops after the frame it was asked in.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The number of frames run since the start or the last Reset.</summary>
        public static int Frame { get; private set; }

        /// <summary>Raised by Reset, after the objects are gone, for the other stand-ins' own static state.</summary>
        internal static event Action Resetting;

        /// <summary>Runs n frames (fewer when Application.Quit is called: then OnApplicationQuit is sent and every
        /// object destroyed).</summary>
        public static void RunFrames(int n)
        {
            if (s_Running)
                throw new InvalidOperationException("StandInLoop.RunFrames cannot be called from inside a frame.");
            s_Running = true;
            try
            {
                for (int i = 0; i < n && !QuitRequested; i++)
                    RunFrame();
                if (QuitRequested && !s_QuitDone)
                    Quit();
            }
            finally
            {
                s_Running = false;
                s_Phase = Phase.Idle;
            }
        }

        /// <summary>Destroys every object without messages and clears the engine's state (time, scenes,
        /// coroutines, Invoke calls, the quit request) — for tests.</summary>
        public static void Reset()
        {
            GameObject.ForgetAll();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Phase = Phase.Idle;
            s_Running = false;
            s_QuitDone = false;
            s_FixedStep = 0;
            s_FixedAccumulator = 0f;
            QuitRequested = false;
            Frame = 0;
            Time.Reset();
            SceneManager.ResetScenes();
            Application.ResetSettings();
            Debug.ResetLogger();
            PlayerPrefs.Forget();
            Action hooks = Resetting;
            if (hooks != null) hooks();
        }

        private static void RunFrame()
        {
            Frame++;
            s_Phase = Phase.Frame;
            Time.BeginFrame();

            RunStarts();

            s_FixedAccumulator += Time.s_DeltaTime;
            int steps = 0;
            // At most ten FixedUpdate steps run in one frame, and the reset after the loop throws
            // away any larger backlog. Unity instead limits this catch-up through
            // Time.maximumDeltaTime, with no fixed step count. Example: with timeScale 100 a frame
            // adds 100/60 ≈ 1.67 s, which is about 83 steps of 0.02 s owed. Here only ten run and
            // the rest is discarded.
            while (s_FixedAccumulator >= Time.fixedDeltaTime && steps < 10)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                steps++;
                Time.s_InFixedUpdate = true;
                try
                {
                    Broadcast(Message.FixedUpdate);
                    s_FixedStep++;
                    ResumeCoroutines(Coroutine.Wait.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedUpdate = false;
                }
            }
            if (steps == 10) s_FixedAccumulator = 0f;

            RunStarts();
            Broadcast(Message.Update);
            RunInvokes();
            ResumeCoroutines(Coroutine.Wait.NextFrame);
            Broadcast(Message.LateUpdate);

            s_Phase = Phase.EndOfFrame;
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            RunDestroys();
            SceneManager.RunPendingLoads();
            RunDestroys();
            s_Phase = Phase.Idle;
        }

        private static void Quit()
        {
            s_QuitDone = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (Object.IsAlive(mb) && mb.m_Awoken) Send(mb, Message.OnApplicationQuit);
            foreach (GameObject go in GameObject.Snapshot())
                if (Object.IsAlive(go) && go.transform.m_Parent == null) Object.DestroyNow(go);
        }

        // ---- scripts ----

        internal static void Register(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        internal static void Forget(MonoBehaviour mb)
        {
            s_Behaviours.Remove(mb);
            s_Invokes.RemoveAll(c => ReferenceEquals(c.owner, mb));
        }

        // Awake once, then OnEnable when enabled (the object is active in the hierarchy).
        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, Message.Awake);
            }
            if (Object.IsAlive(mb) && mb.m_Enabled && !mb.m_EnableRaised && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableRaised = true;
                Send(mb, Message.OnEnable);
            }
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return Object.IsAlive(mb) && mb.m_Enabled && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy;
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started || !mb.m_Awoken || !Runs(mb)) continue;
                mb.m_Started = true;
                IEnumerator routine = Send(mb, Message.Start) as IEnumerator;
                if (routine != null && Runs(mb))
                    StartCoroutine(mb, routine);
            }
        }

        private static void Broadcast(Message message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || !Runs(mb)) continue;
                Send(mb, message);
            }
        }

        // Calls the message on the script if its class has it; exceptions are logged.
        internal static object Send(MonoBehaviour mb, Message message)
        {
            MethodInfo method = Lookup(mb.GetType())[(int)message];
            if (method == null) return null;
            try
            {
                return method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        private static MethodInfo[] Lookup(Type type)
        {
            MethodInfo[] table;
            if (s_Messages.TryGetValue(type, out table)) return table;
            table = new MethodInfo[s_MessageCount];
            for (int i = 0; i < s_MessageCount; i++)
            {
                string name = ((Message)i).ToString();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null)
                    {
                        table[i] = m;
                        break;
                    }
                }
            }
            s_Messages[type] = table;
            return table;
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(c => ReferenceEquals(c.owner, owner) && (method == null || c.method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeCall call in s_Invokes.ToArray())
            {
                if (call.due > Time.time || !s_Invokes.Contains(call)) continue;
                s_Invokes.Remove(call);
                if (!Object.IsAlive(call.owner)) continue;
                MethodInfo method = null;
                for (Type t = call.owner.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(call.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.method + " couldn't be called.");
                    continue;
                }
                try
                {
                    method.Invoke(call.owner, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            Finish(co, false);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in owner.m_Coroutines.ToArray())
                Finish(co, false);
            owner.m_Coroutines.Clear();
        }

        private static void ResumeCoroutines(Coroutine.Wait kind)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Finished) continue;
                if (!Object.IsAlive(co.m_Owner))
                {
                    Finish(co, false);
                    continue;
                }
                if (Ready(co, kind)) Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Finished);
        }

        private static bool Ready(Coroutine co, Coroutine.Wait kind)
        {
            switch (co.m_Wait)
            {
                case Coroutine.Wait.FixedUpdate:
                    return kind == Coroutine.Wait.FixedUpdate && s_FixedStep > co.m_WaitFixedStep;
                case Coroutine.Wait.EndOfFrame:
                    return kind == Coroutine.Wait.EndOfFrame && Frame >= co.m_WaitFrame;
                case Coroutine.Wait.Ready:
                    return kind == Coroutine.Wait.NextFrame;
                case Coroutine.Wait.NextFrame:
                    return kind == Coroutine.Wait.NextFrame && Frame > co.m_WaitFrame;
                case Coroutine.Wait.Seconds:
                    return kind == Coroutine.Wait.NextFrame && Frame > co.m_WaitFrame && Time.time >= co.m_ResumeTime;
                case Coroutine.Wait.Custom:
                    return kind == Coroutine.Wait.NextFrame && Frame > co.m_WaitFrame && !KeepWaiting(co);
                case Coroutine.Wait.Operation:
                    return kind == Coroutine.Wait.NextFrame && Frame > co.m_WaitFrame && co.m_Operation.isDone;
                default:
                    return false;
            }
        }

        private static bool KeepWaiting(Coroutine co)
        {
            try
            {
                return co.m_Custom.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        // Runs the coroutine up to its next yield and records what it waits for.
        private static void Advance(Coroutine co)
        {
            co.m_Wait = Coroutine.Wait.None;
            co.m_WaitFrame = Frame;
            while (true)
            {
                if (co.m_Finished) return;
                if (!Object.IsAlive(co.m_Owner))
                {
                    Finish(co, false);
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co, false);
                    return;
                }
                if (co.m_Finished) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co, true);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y == null)
                {
                    co.m_Wait = Coroutine.Wait.NextFrame;
                    return;
                }
                WaitForSeconds seconds = y as WaitForSeconds;
                if (seconds != null)
                {
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_ResumeTime = Time.time + seconds.m_Seconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                    if (s_Phase == Phase.EndOfFrame) co.m_WaitFrame = Frame + 1;
                    return;
                }
                if (y is WaitForFixedUpdate)
                {
                    co.m_Wait = Coroutine.Wait.FixedUpdate;
                    co.m_WaitFixedStep = s_FixedStep;
                    return;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Finished) continue;
                    other.m_Waiters.Add(co);
                    co.m_Wait = Coroutine.Wait.Coroutine;
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    co.m_Wait = Coroutine.Wait.Operation;
                    co.m_Operation = op;
                    return;
                }
                CustomYieldInstruction custom = y as CustomYieldInstruction;
                if (custom != null)
                {
                    co.m_Custom = custom;
                    if (!KeepWaiting(co)) continue;
                    co.m_Wait = Coroutine.Wait.Custom;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                // Any other value waits one frame, like null.
                co.m_Wait = Coroutine.Wait.NextFrame;
                return;
            }
        }

        // Ends a coroutine. Coroutines waiting on it go on at once when it ran to its end, or on the next
        // frame's resume point when it was stopped.
        private static void Finish(Coroutine co, bool completed)
        {
            if (co.m_Finished) return;
            co.m_Finished = true;
            co.m_Wait = Coroutine.Wait.None;
            co.m_Owner.m_Coroutines.Remove(co);
            List<Coroutine> waiters = new List<Coroutine>(co.m_Waiters);
            co.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (w.m_Finished || w.m_Wait != Coroutine.Wait.Coroutine) continue;
                if (completed) Advance(w);
                else w.m_Wait = Coroutine.Wait.Ready;
            }
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object target, float delay)
        {
            s_Destroys.Add(new PendingDestroy { target = target, due = Time.time + (delay > 0f ? delay : 0f) });
        }

        private static void RunDestroys()
        {
            while (true)
            {
                PendingDestroy next = s_Destroys.Find(d => d.due <= Time.time);
                if (next == null) return;
                s_Destroys.Remove(next);
                try
                {
                    Object.DestroyNow(next.target);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
