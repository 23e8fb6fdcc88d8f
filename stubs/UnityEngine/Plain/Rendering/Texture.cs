// Stand-in of the Unity engine: Texture, the base of the textures (plain: a size and sampling settings, no GPU side).
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int Width;
        internal int Height;

        public int width { get { return Width; } }

        public int height { get { return Height; } }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; }

        public int anisoLevel { get; set; } = 1;
    }
}
