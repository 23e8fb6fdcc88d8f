// Stand-in of the Unity engine: SystemInfo (plain: one fixed device identifier).
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return "0000000000000000000000000000000000000000"; }
        }
    }
}
