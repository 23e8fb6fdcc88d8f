// Stand-in of the Unity engine: RuntimePlatform (the platforms the scripts name; the stand-in reports Android, the
// platform whose folder the game's content comes from).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }
}
