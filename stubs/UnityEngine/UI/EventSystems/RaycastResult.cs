// Stand-in of the Unity engine: RaycastResult (an entry of EventSystem.RaycastAll; no UI is rendered, so no raycast ever yields one).
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
    }
}
