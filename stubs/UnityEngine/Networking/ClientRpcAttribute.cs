// Stand-in of the Unity engine: UnityEngine.Networking.ClientRpcAttribute (plain: a marker; in the one-process
// host an Rpc method is an ordinary call that runs on the local client's object, which is the same object).
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
        public int channel = 0;
    }
}
