// Stand-in of the Unity engine: AssetBundleCreateRequest (real: the bundle file is read at once, the operation is done).
namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle assetBundle)
        {
            this.assetBundle = assetBundle;
            SetDone();
        }

        public AssetBundle assetBundle { get; private set; }
    }
}
