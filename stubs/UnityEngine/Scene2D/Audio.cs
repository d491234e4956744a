// Stand-in for Unity's AudioSource: no sound is made, but a clip played counts as playing until its length
// (over the pitch) has passed on the game's clock (Time.time), or until stopped; a looping clip plays on.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Playing, m_Paused;
        float m_Position;       // seconds into the clip at m_Anchor
        float m_Anchor;         // Time.time when m_Position was taken
        float m_OneShotEnd = -1f;

        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;

        /// <summary>Changing the clip stops the source.</summary>
        public AudioClip clip
        {
            get { return m_Clip; }
            set { if (value != m_Clip) { Stop(); m_Clip = value; } }
        }

        float Length { get { return m_Clip != null ? m_Clip.length : 0f; } }
        float Unwrapped { get { return m_Playing && !m_Paused ? m_Position + (Time.time - m_Anchor) * Mathf.Abs(pitch) : m_Position; } }

        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                if (m_OneShotEnd >= 0f && Time.time < m_OneShotEnd - 1e-5f) return true;
                if (!m_Playing || m_Paused || m_Clip == null) return false;
                return loop || Unwrapped < Length - 1e-5f;
            }
        }
        /// <summary>The playback position in seconds.</summary>
        public float time
        {
            get
            {
                float t = Unwrapped, len = Length;
                if (len <= 0f) return 0f;
                return loop ? t % len : Mathf.Min(t, len);
            }
            set { m_Position = Mathf.Max(0f, value); m_Anchor = Time.time; }
        }

        public void Play()
        {
            if (m_Clip == null || !isActiveAndEnabled) return;
            if (m_Playing && !m_Paused) m_Position = 0f;
            m_Playing = true; m_Paused = false;
            m_Anchor = Time.time;
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled || pitch == 0f) return;
            m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length / Mathf.Abs(pitch));
        }
        public void Stop()
        {
            m_Playing = false; m_Paused = false;
            m_Position = 0f; m_OneShotEnd = -1f;
        }
        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Position = Unwrapped;
            m_Paused = true;
        }
        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_Anchor = Time.time;
        }

        /// <summary>As in Unity, a source plays its clip when enabled if playOnAwake, and stops when disabled.</summary>
        internal override void OnEngineEnable() { if (playOnAwake && m_Clip != null) Play(); }
        internal override void OnEngineDisable() { Stop(); }
    }
}
