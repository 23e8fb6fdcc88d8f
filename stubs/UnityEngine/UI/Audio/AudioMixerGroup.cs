// Stand-in of the Unity engine: AudioMixerGroup (plain: a named group of a mixer).
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        private readonly AudioMixer m_Mixer;

        // A group set up by the player or a test gets a mixer of its own.
        public AudioMixerGroup() : this(null) { }

        internal AudioMixerGroup(AudioMixer mixer)
        {
            m_Mixer = mixer ?? new AudioMixer();
        }

        public AudioMixer audioMixer { get { return m_Mixer; } }
    }
}
