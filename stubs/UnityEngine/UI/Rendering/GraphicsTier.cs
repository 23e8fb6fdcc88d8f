// Stand-in of the Unity engine: UnityEngine.Rendering.GraphicsTier (the shader tier of Graphics.activeTier).
namespace UnityEngine.Rendering
{
    public enum GraphicsTier
    {
        Tier1 = 0,
        Tier3 = 2
    }
}
