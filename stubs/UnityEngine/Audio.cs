// Stand-in for Unity's audio (UnityEngine): clips with a length and sources that play them silently,
// playing until the clip's length has passed.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        bool playing;
        bool paused;
        float startedAt;
        float playedBefore;

        public bool isPlaying
        {
            get
            {
                if (!playing || paused || clip == null) return false;
                // Pitch is ignored, so a clip plays for its full length at any pitch, unlike
                // Unity, where pitch changes the playback speed.
                return playedBefore + Time.unscaledTime - startedAt < clip.length;
            }
        }

        public void Play()
        {
            playing = clip != null;
            paused = false;
            playedBefore = 0;
            startedAt = Time.unscaledTime;
        }

        public void Pause()
        {
            if (!playing || paused) return;
            playedBefore += Time.unscaledTime - startedAt;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt = Time.unscaledTime;
        }
    }
}
