// Stand-in of the Unity engine: Graphics (plain: draws and copies nothing; keeps the shader tier set).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        static Graphics()
        {
            StandInLoop.Resetting += () => activeTier = GraphicsTier.Tier3;
        }

        public static GraphicsTier activeTier { get; set; } = GraphicsTier.Tier3;

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        public static void DrawTexture(Rect screenRect, Texture texture, Material mat, int pass)
        {
        }
    }
}
