// Stand-in of the Unity engine: the UNet message pump (not a Unity type). What the server sends to a client in this
// process, and the outcome of a client's connect, is delivered in a later frame by a hidden object's Update, as
// the player's network update would. StandInLoop.Reset clears all UNet state.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    internal static class NetworkLoop
    {
        private sealed class Pending
        {
            internal object owner;
            internal int frame;
            internal Action action;
        }

        private sealed class Pump : MonoBehaviour
        {
            private void Update()
            {
                Tick();
            }
        }

        private static readonly List<Pending> s_Pending = new List<Pending>();
        private static GameObject s_PumpObject;

        static NetworkLoop()
        {
            StandInLoop.Resetting += ResetAll;
        }

        // Makes sure the pump runs (and StandInLoop.Reset reaches the UNet state).
        internal static void Ensure()
        {
            if (s_PumpObject != null) return;
            s_PumpObject = new GameObject("UNet");
            s_PumpObject.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(s_PumpObject);
            s_PumpObject.AddComponent<Pump>();
        }

        // Runs the action in the first frame after this one; a cancel of its owner drops it.
        internal static void Post(object owner, Action action)
        {
            Ensure();
            s_Pending.Add(new Pending { owner = owner, frame = StandInLoop.Frame, action = action });
        }

        internal static void Cancel(object owner)
        {
            s_Pending.RemoveAll(p => ReferenceEquals(p.owner, owner));
        }

        private static void Tick()
        {
            foreach (Pending p in s_Pending.ToArray())
            {
                if (p.frame >= StandInLoop.Frame || !s_Pending.Contains(p)) continue;
                s_Pending.Remove(p);
                try
                {
                    p.action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void ResetAll()
        {
            s_Pending.Clear();
            s_PumpObject = null;
            NetworkServer.ResetState();
            NetworkClient.ResetState();
            ClientScene.ResetState();
        }
    }
}
