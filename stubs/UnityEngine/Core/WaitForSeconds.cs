// Stand-in of the Unity engine: WaitForSeconds (real: the coroutine resumes once scaled Time.time has advanced by
// the seconds, at the earliest on the next frame).
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
