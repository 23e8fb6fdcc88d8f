// Stand-in of the Unity engine: UnityEngine.Networking.CommandAttribute (plain: a marker; in the one-process host
// a Cmd method is an ordinary call that runs on the server object, which is the same object).
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public int channel = 0;
    }
}
