// Stand-in of the Unity engine: FlareLayer (plain: a camera component that draws nothing).
namespace UnityEngine
{
    public class FlareLayer : Behaviour
    {
    }
}
