// Stand-in of the Unity engine: IPointerEnterHandler (called when a pointer enters the object).
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
