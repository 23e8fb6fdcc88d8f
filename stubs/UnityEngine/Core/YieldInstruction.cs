// Stand-in of the Unity engine: YieldInstruction, the base of what a coroutine may yield (the frame loop reads
// the concrete kind).
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
