// Stand-in of the Unity engine: CustomYieldInstruction (real: a coroutine that yields one waits while keepWaiting
// is true, checked once a frame after Update).
using System.Collections;

namespace UnityEngine
{
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }
}
