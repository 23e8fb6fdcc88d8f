// Stand-in of the Unity engine: AndroidJavaClass (the Android bridge; plain: no JVM, every call returns the default value).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
