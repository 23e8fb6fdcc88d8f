// Stand-in of the Unity engine: IPointerUpHandler (called when a pointer pressed on the object is released).
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
