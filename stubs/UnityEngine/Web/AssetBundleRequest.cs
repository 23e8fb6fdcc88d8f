// Stand-in of the Unity engine: AssetBundleRequest (real: the asset is read at once, the operation is done).
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            SetDone();
        }

        public Object asset { get; private set; }
    }
}
