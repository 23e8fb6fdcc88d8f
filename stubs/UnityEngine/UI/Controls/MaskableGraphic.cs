// Stand-in of the Unity engine: MaskableGraphic, the base of Image, RawImage and Text (no masking here).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
