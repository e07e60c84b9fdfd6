// Stand-in for the Unity engine: AudioSource. No sound is made; the source keeps its clip, volume
// and playing state, and a non-looping clip stops once its length has passed.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        private bool m_playing;
        private float m_time;
        private float m_oneShotLeft;

        public bool isPlaying => m_playing || m_oneShotLeft > 0f;

        public void Play()
        {
            m_playing = clip != null;
            m_time = 0f;
        }

        public void Stop()
        {
            m_playing = false;
            m_oneShotLeft = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) m_oneShotLeft = Mathf.Max(m_oneShotLeft, clip.length);
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        private void OnDisable() { Stop(); }

        private void Update()
        {
            float dt = Time.unscaledDeltaTime;
            m_oneShotLeft -= dt;
            if (!m_playing) return;
            m_time += dt;
            if (!loop && m_time >= clip.length) m_playing = false;
        }
    }
}
