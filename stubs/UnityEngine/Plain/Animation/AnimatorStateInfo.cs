// Stand-in of the Unity engine: AnimatorStateInfo (plain: the state that Animator.Play last set on a layer).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime)
        {
            this.shortNameHash = shortNameHash;
            this.fullPathHash = fullPathHash;
            this.normalizedTime = normalizedTime;
        }

        public int shortNameHash { get; }

        public int fullPathHash { get; }

        [System.Obsolete("Use shortNameHash or fullPathHash.")]
        public int nameHash { get { return fullPathHash; } }

        public float normalizedTime { get; }

        // True when the name (short, or "Layer.State") is the one of this state.
        public bool IsName(string name)
        {
            if (name == null || (shortNameHash == 0 && fullPathHash == 0))
                return false;
            int hash = Animator.StringToHash(name);
            return hash == shortNameHash || hash == fullPathHash;
        }
    }
}
