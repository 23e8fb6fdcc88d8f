// Stand-in of the Unity engine: ExecuteInEditMode (plain: there is no edit mode here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
