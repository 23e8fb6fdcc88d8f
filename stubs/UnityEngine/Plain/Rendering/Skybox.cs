// Stand-in of the Unity engine: Skybox (plain: keeps its material).
namespace UnityEngine
{
    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }
}
