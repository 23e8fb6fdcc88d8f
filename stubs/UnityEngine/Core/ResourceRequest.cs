// Stand-in of the Unity engine: ResourceRequest, what Resources.LoadAsync returns (real: done at once; the asset
// is null since the project has no Resources folder).
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest()
        {
            SetDone();
        }

        public Object asset
        {
            get { return null; }
        }
    }
}
