// Stand-in of the Unity engine: BaseInputModule, the input module on an event system's object (plain).
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
    }
}
