// Stand-in of the Unity engine: Coroutine, what StartCoroutine returns (real: its state is run by StandInLoop; a
// coroutine that yields one waits until it ends).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Custom,
            Operation,
            Coroutine,
            Ready
        }

        internal readonly MonoBehaviour m_Owner;
        // The running IEnumerator on top; a yielded IEnumerator runs nested above the one that yielded it.
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Finished;
        internal Wait m_Wait;
        internal int m_WaitFrame;
        internal int m_WaitFixedStep;
        internal float m_ResumeTime;
        internal CustomYieldInstruction m_Custom;
        internal AsyncOperation m_Operation;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }
    }
}
