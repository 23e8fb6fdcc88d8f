// Stand-in of the Unity engine: IPointerExitHandler (called when a pointer leaves the object).
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
