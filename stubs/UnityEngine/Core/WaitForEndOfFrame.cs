// Stand-in of the Unity engine: WaitForEndOfFrame (real: the coroutine resumes at the end of the frame, after
// LateUpdate).
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
