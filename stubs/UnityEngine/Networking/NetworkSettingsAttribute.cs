// Stand-in of the Unity engine: UnityEngine.Networking.NetworkSettingsAttribute (plain: keeps the channel and the
// send interval; nothing is sent on a network).
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public int channel = 0;
        public float sendInterval = 0.1f;
    }
}
