// Stand-in of the Unity engine: AudioMixer (plain: keeps the exposed parameters set by name and the groups asked for; no sound).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerGroup> m_Groups = new Dictionary<string, AudioMixerGroup>();

        // Keeps the value; a later GetFloat of the same name reads it back.
        public bool SetFloat(string name, float value)
        {
            if (name == null)
                return false;
            m_Parameters[name] = value;
            return true;
        }

        // False (and 0) for a parameter that was never set: no mixer asset exposes any parameter here.
        public bool GetFloat(string name, out float value)
        {
            if (name != null && m_Parameters.TryGetValue(name, out value))
                return true;
            value = 0f;
            return false;
        }

        // The mixer asset is not in the project, so a group is made (once) for each path asked for.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = subPath ?? string.Empty;
            AudioMixerGroup group;
            if (!m_Groups.TryGetValue(key, out group))
            {
                group = new AudioMixerGroup(this);
                group.name = key;
                m_Groups[key] = group;
            }
            return new[] { group };
        }
    }
}
