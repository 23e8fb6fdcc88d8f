// Stand-in of the Unity engine: Animation, the legacy animation component (plain: keeps its clips; Play marks it playing
// until the clip's length has passed in game time (one frame without a clip), and moves nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        private bool playing;
        private float playStart;

        public AnimationClip clip { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!playing)
                    return false;
                float length = clip == null ? 0f : clip.length;
                if (Time.time - playStart > length)
                    playing = false;
                return playing;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip != null && newName != null)
                clips[newName] = clip;
        }

        public bool Play()
        {
            playing = true;
            playStart = Time.time;
            return true;
        }

        public void Sample()
        {
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
