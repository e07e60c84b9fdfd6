// Stand-in for the Unity engine: AudioSource. No sound is made; the source keeps its clip, volume
// and playing state, and a non-looping clip stops once its length has passed.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        private bool m_playing;
        private float m_time;

        public bool isPlaying => m_playing;

        public void Play()
        {
            m_playing = clip != null;
            m_time = 0f;
        }

        public void Stop()
        {
            m_playing = false;
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        private void OnDisable() { Stop(); }

        private void Update()
        {
            if (!m_playing) return;
            m_time += Time.unscaledDeltaTime;
            if (!loop && m_time >= clip.length) m_playing = false;
        }
    }
}
