// Stand-in of the Unity engine: SerializeField, which makes a private field serialized (Instantiate copies it,
// JsonUtility writes it).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
