// Stand-in of the Unity engine: UnityEngine.Rendering.AmbientMode (the ambient light source of RenderSettings).
namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0,
        Flat = 3
    }
}
