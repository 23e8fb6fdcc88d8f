// Stand-in of the Unity engine: RenderTexture (plain: a size and settings; nothing is ever rendered into it).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default)
        {
        }

        /// <summary>
        /// Depth, format and readWrite are ignored; Unity stores them.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            Width = width;
            Height = height;
        }

        static RenderTexture()
        {
            StandInLoop.Resetting += () => active = null;
        }

        public static RenderTexture active { get; set; }

        public new int width
        {
            get { return Width; }
            set { Width = value; }
        }

        public new int height
        {
            get { return Height; }
            set { Height = value; }
        }

        public int antiAliasing { get; set; } = 1;

        public bool useMipMap { get; set; }

        public bool autoGenerateMips { get; set; } = true;

        /// <summary>
        /// Always a new texture, unlike Unity's pool; ReleaseTemporary does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height, 0);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }
}
