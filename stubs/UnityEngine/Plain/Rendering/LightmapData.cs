// Stand-in of the Unity engine: LightmapData (plain: no lightmaps exist).
namespace UnityEngine
{
    public class LightmapData
    {
    }
}
