// Stand-in for the Unity engine (UnityEngine): ParticleSystem; kept values, nothing is emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float playbackSpeed { get; set; } = 1f;

        public float duration { get; set; }

        public bool loop { get; set; }

        public float time { get; set; }

        public bool isPlaying
        {
            get { return false; }
        }

        public void Play()
        {
            time = 0f;
        }

        public void Play(bool withChildren)
        {
            time = 0f;
        }

        public void Stop()
        {
        }

        public void Stop(bool withChildren)
        {
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
        }

        public void Simulate(float t)
        {
            Simulate(t, true, true);
        }
    }
}
