// Stand-in of the Unity engine: IDeselectHandler (called when the object stops being the selected object).
namespace UnityEngine.EventSystems
{
    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }
}
