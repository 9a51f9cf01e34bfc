// Stand-in for the Unity engine (UnityEngine): audio (AudioClip, AudioSource, AudioListener); kept values, nothing sounds.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>Clips have no samples here, so a clip ends as soon as it starts.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float volume { get; set; } = 1f;

        public float time { get; set; }

        public bool isPlaying
        {
            get { return false; }
        }

        public void Play()
        {
            time = 0f;
        }

        public void Stop()
        {
            time = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
