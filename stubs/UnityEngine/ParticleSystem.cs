// Stand-in for the Unity engine (UnityEngine): ParticleSystem; kept values, nothing is emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float playbackSpeed { get; set; } = 1f;

        public float duration { get; set; }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
        }
    }
}
