// Stand-in of the Unity engine: AudioClip (plain: a sound asset with a name and a length; no samples).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        // Seconds.
        public float length { get; internal set; }
    }
}
