// Stand-in of the Unity engine: ParticleSystem (plain: emits nothing; Play/Pause/Stop set the state that isPlaying and
// IsAlive read back; the settings are kept).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool playing;
        private bool looping = true;
        private float speed = 1f;

        public bool isPlaying { get { return playing; } }

        [System.Obsolete("Use main.loop.")]
        public bool loop
        {
            get { return looping; }
            set { looping = value; }
        }

        [System.Obsolete("Use main.simulationSpeed.")]
        public float playbackSpeed
        {
            get { return speed; }
            set { speed = value; }
        }

        public MainModule main { get { return new MainModule(this); } }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            playing = true;
            ForChildren(withChildren, ps => ps.playing = true);
        }

        public void Pause(bool withChildren)
        {
            playing = false;
            ForChildren(withChildren, ps => ps.playing = false);
        }

        public void Stop()
        {
            playing = false;
            ForChildren(true, ps => ps.playing = false);
        }

        public void Emit(int count)
        {
        }

        // No particle ever lives: the system counts as alive while it plays.
        public bool IsAlive()
        {
            return playing;
        }

        private void ForChildren(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren || gameObject == null)
                return;
            foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>())
            {
                if (ps != this)
                    action(ps);
            }
        }

        // The main settings; a copy still reads and writes its system, as in Unity.
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool loop
            {
                get { return system.looping; }
                set { system.looping = value; }
            }

            public float simulationSpeed
            {
                get { return system.speed; }
                set { system.speed = value; }
            }
        }
    }
}
