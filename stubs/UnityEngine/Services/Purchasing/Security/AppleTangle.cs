// Stand-in of the Unity engine: UnityEngine.Purchasing.Security.AppleTangle (plain: no store certificate).
namespace UnityEngine.Purchasing.Security
{
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
