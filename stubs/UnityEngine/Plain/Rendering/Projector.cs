// Stand-in of the Unity engine: Projector (plain: keeps its material).
namespace UnityEngine
{
    public class Projector : Behaviour
    {
        public Material material { get; set; }
    }
}
