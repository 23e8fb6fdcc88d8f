// Stand-in of the Unity engine: ISubmitHandler (called when the submit button is pressed on the selected object).
namespace UnityEngine.EventSystems
{
    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }
}
