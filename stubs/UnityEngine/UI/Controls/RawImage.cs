// Stand-in of the Unity engine: RawImage (plain: keeps the texture; nothing is drawn).
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
