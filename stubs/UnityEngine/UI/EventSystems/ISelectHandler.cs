// Stand-in of the Unity engine: ISelectHandler (called when the object becomes the selected object).
namespace UnityEngine.EventSystems
{
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}
