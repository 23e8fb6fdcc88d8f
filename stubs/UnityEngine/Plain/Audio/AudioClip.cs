// Stand-in of the Unity engine: AudioClip (plain: a sound asset with a name and a length; no samples).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        // Seconds.
        public float length { get; }
    }
}
