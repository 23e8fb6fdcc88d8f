// Stand-in of the Unity engine: HideInInspector (plain: an editor hint with no effect here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
