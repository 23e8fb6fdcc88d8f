// Stand-in of the Unity engine: IPointerClickHandler (called on a click of the object).
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
