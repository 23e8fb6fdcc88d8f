// Stand-in of the Unity engine: HideFlags (plain: kept on the object, nothing reads them).
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        DontSave = 52,
        HideAndDontSave = 61
    }
}
