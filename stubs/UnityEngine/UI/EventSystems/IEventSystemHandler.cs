// Stand-in of the Unity engine: IEventSystemHandler, the base of the interfaces that ExecuteEvents calls.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
