// Stand-in of the Unity engine: AudioSource (plain: makes no sound. Play with a clip marks it playing and its clip's
// length then elapses in unscaled game time: time advances, and the source stops at the end; the clips here, blank
// placeholders, have no length, so a loop has nothing to wrap).
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float startedAt;      // unscaled time at which the clip would have been at position 0
        private float pausedPosition;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float spatialBlend { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying
        {
            get
            {
                Advance();
                return playing && !paused;
            }
        }

        // Playback position in seconds.
        public float time
        {
            get
            {
                Advance();
                if (!playing)
                    return pausedPosition;
                return paused ? pausedPosition : Now() - startedAt;
            }
            set
            {
                float position = value < 0f ? 0f : value;
                pausedPosition = position;
                startedAt = Now() - position;
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                playing = false;
                return;
            }
            float position = playing ? 0f : pausedPosition;
            playing = true;
            paused = false;
            pausedPosition = 0f;
            startedAt = Now() - position;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            pausedPosition = 0f;
        }

        public void Pause()
        {
            if (playing && !paused)
            {
                Advance();
                if (playing)
                {
                    pausedPosition = Now() - startedAt;
                    paused = true;
                }
            }
        }

        public void UnPause()
        {
            if (playing && paused)
            {
                paused = false;
                startedAt = Now() - pausedPosition;
            }
        }

        private static float Now()
        {
            return Time.unscaledTime;
        }

        // Lets the clip's length elapse: the source stops at the end.
        private void Advance()
        {
            if (!playing || paused)
                return;
            float length = clip == null ? 0f : clip.length;
            float position = Now() - startedAt;
            if (position <= length)
                return;
            playing = false;
            pausedPosition = 0f;
        }
    }
}
