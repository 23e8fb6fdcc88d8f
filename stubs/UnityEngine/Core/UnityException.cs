// Stand-in of the Unity engine: UnityException, thrown by engine calls used wrongly (e.g. GetChild out of range).
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
