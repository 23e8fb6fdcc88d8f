// Stand-in of the Unity engine: RuntimeAnimatorController (plain: an asset with a name; no states, no transitions).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
