// Stand-in of the Unity engine: UnityEngine.Networking.ClientCallbackAttribute (plain: a marker).
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientCallbackAttribute : Attribute
    {
    }
}
