// Stand-in of the Unity engine: UnityEngine.Purchasing.Security.GooglePlayTangle (plain: no store key).
namespace UnityEngine.Purchasing.Security
{
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
