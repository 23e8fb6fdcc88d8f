// Stand-in of the Unity engine: Scrollbar (plain: a Selectable of a ScrollRect).
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
    }
}
