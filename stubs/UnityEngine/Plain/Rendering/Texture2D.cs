// Stand-in of the Unity engine: Texture2D (plain: keeps its pixels in memory; nothing is drawn and nothing is read from
// the screen).
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color[] pixels;   // row by row from the bottom, as Unity counts; made on the first write
        private int pixelsOwner;  // instance id of the texture that made them: a copy by Instantiate copies them on write

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Width = width < 0 ? 0 : width;
            Height = height < 0 ? 0 : height;
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels == null || Width == 0 || Height == 0)
                return new Color();
            x = x < 0 ? 0 : x >= Width ? Width - 1 : x;
            y = y < 0 ? 0 : y >= Height ? Height - 1 : y;
            return pixels[y * Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                return;
            Pixels()[y * Width + x] = color;
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, Width, Height);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[System.Math.Max(0, blockWidth) * System.Math.Max(0, blockHeight)];
            if (pixels == null)
                return block;
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (x + i >= 0 && x + i < Width && y + j >= 0 && y + j < Height)
                        block[j * blockWidth + i] = pixels[(y + j) * Width + x + i];
            return block;
        }

        public Color32[] GetPixels32()
        {
            Color[] colors = GetPixels();
            Color32[] result = new Color32[colors.Length];
            for (int i = 0; i < colors.Length; i++)
                result[i] = colors[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, Width, Height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null)
                return;
            Color[] target = Pixels();
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int source = j * blockWidth + i;
                    if (source < colors.Length && x + i >= 0 && x + i < Width && y + j >= 0 && y + j < Height)
                        target[(y + j) * Width + x + i] = colors[source];
                }
        }

        // Nothing is on the screen or in a render texture to read: the pixels stay as they are.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        private Color[] Pixels()
        {
            if (pixels == null)
                pixels = new Color[Width * Height];
            else if (pixelsOwner != GetInstanceID())
                pixels = (Color[])pixels.Clone();
            pixelsOwner = GetInstanceID();
            return pixels;
        }
    }
}
