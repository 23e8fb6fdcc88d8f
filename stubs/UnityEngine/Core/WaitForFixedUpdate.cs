// Stand-in of the Unity engine: WaitForFixedUpdate (real: the coroutine resumes after the next FixedUpdate step).
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
