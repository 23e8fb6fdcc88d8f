// Stand-in of the Unity engine: TextGenerator (plain: no glyphs exist, so a text is measured as its lines times the
// font size and line spacing of the settings).
namespace UnityEngine
{
    public class TextGenerator
    {
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            if (string.IsNullOrEmpty(str))
                return 0f;
            int lines = 1;
            foreach (char c in str)
                if (c == '\n')
                    lines++;
            float spacing = settings.lineSpacing == 0f ? 1f : settings.lineSpacing;
            return lines * settings.fontSize * spacing;
        }
    }
}
