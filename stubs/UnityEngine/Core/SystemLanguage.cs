// Stand-in of the Unity engine: SystemLanguage (the languages the scripts name, with Unity's values).
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Spanish = 34,
        Unknown = 42
    }
}
