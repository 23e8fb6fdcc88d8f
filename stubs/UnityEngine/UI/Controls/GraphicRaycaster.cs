// Stand-in of the Unity engine: GraphicRaycaster (plain: a component that can be enabled or not; no raycasts).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
