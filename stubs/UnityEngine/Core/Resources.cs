// Stand-in of the Unity engine: Resources (real for what exists: the prefabs and art of the Resources folders are
// not in the project, so every load finds nothing; FindObjectsOfTypeAll lists the live objects of a type).
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            System.Collections.Generic.List<Object> all = Object.FindAll(typeof(T));
            T[] result = new T[all.Count];
            for (int i = 0; i < all.Count; i++) result[i] = (T)all[i];
            return result;
        }
    }
}
