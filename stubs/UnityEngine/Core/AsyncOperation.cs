// Stand-in of the Unity engine: AsyncOperation (real: a coroutine that yields one resumes once isDone is true).
// Derived operations (scene loads, web requests, bundle loads) say "done" with SetDone, or override isDone and
// progress to report their own state.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private float m_Progress;

        public AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public virtual bool isDone
        {
            get { return m_IsDone; }
        }

        public virtual float progress
        {
            get { return m_IsDone ? 1f : m_Progress; }
        }

        // Only scene loads read it: while false, the load stops at progress 0.9.
        public bool allowSceneActivation { get; set; }

        protected internal void SetDone()
        {
            m_Progress = 1f;
            m_IsDone = true;
        }

        protected internal void SetProgress(float value)
        {
            m_Progress = value;
        }
    }
}
