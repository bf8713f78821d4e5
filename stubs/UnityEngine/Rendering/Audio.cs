// The engine stand-in: audio keeps what is set on it and plays nothing.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public float dopplerLevel = 1;
        private bool playing;

        public void Play() { playing = true; }

        public void PlayOneShot(AudioClip clip) { playing = true; }

        /// <summary>A blank clip lasts no time, so only a looping source plays on.</summary>
        public bool isPlaying => playing && loop;
    }
}
