// Stand-in of the Unity engine: Caching (the download cache of bundles is a folder under persistentDataPath; always ready).
using System.IO;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }

        public static bool CleanCache()
        {
            string folder = Path.Combine(Application.persistentDataPath, "UnityCache");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            return true;
        }
    }
}
