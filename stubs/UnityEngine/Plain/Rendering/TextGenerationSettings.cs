// Stand-in of the Unity engine: TextGenerationSettings (plain: the settings TextGenerator measures with).
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
    }
}
