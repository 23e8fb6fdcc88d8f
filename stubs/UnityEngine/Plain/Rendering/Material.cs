// Stand-in of the Unity engine: Material (plain: keeps the shader and the colours, numbers and textures set by property
// name, and reads them back; nothing is drawn). Each write replaces its table, so a copy made by Instantiate (a
// field-by-field clone) never shares changes with its original.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private const string MainColor = "_Color";
        private const string MainTexture = "_MainTex";

        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        // The renderer that made this material as its own instance (Renderer.material).
        internal Renderer Owner;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source == null)
                return;
            name = source.name;
            shader = source.shader;
            colors = source.colors;
            floats = source.floats;
            textures = source.textures;
            offsets = source.offsets;
            scales = source.scales;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor(MainColor); }
            set { SetColor(MainColor, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTexture); }
            set { SetTexture(MainTexture, value); }
        }

        public void SetColor(string name, Color value)
        {
            if (name != null)
                colors = With(colors, name, value);
        }

        // A colour never set reads as white for the main colour, else as clear.
        public Color GetColor(string name)
        {
            Color value;
            if (name != null && colors.TryGetValue(name, out value))
                return value;
            return name == MainColor ? new Color(1f, 1f, 1f, 1f) : new Color();
        }

        public void SetFloat(string name, float value)
        {
            if (name != null)
                floats = With(floats, name, value);
        }

        public float GetFloat(string name)
        {
            float value;
            return name != null && floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetTexture(string name, Texture value)
        {
            if (name != null)
                textures = With(textures, name, value);
        }

        internal Texture GetTexture(string name)
        {
            Texture value;
            return name != null && textures.TryGetValue(name, out value) ? value : null;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            if (name != null)
                offsets = With(offsets, name, value);
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            if (name != null)
                scales = With(scales, name, value);
        }

        private static Dictionary<string, T> With<T>(Dictionary<string, T> table, string name, T value)
        {
            Dictionary<string, T> copy = new Dictionary<string, T>(table);
            copy[name] = value;
            return copy;
        }

        // Nothing is drawn; the pass counts as set.
        public bool SetPass(int pass)
        {
            return true;
        }
    }
}
