// Stand-in of the Unity engine: BaseEventData (the data handed to event handlers).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
