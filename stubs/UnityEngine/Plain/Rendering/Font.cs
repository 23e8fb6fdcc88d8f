// Stand-in of the Unity engine: Font (plain: a font asset with a name; no glyphs).
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
