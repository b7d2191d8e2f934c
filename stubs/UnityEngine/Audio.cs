// Stand-in for the Unity engine's audio (UnityEngine.AudioClip, AudioSource): silent; a source plays its clip for the clip's length.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField]
        private float m_Length = 1f;

        public float length
        {
            get { return m_Length; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;

        [SerializeField]
        private float m_Volume = 1f;

        [SerializeField]
        private bool m_Mute;

        [SerializeField]
        private bool m_Loop;

        [NonSerialized]
        private bool m_Playing;

        [NonSerialized]
        private float m_Started;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool isPlaying
        {
            get { return m_Playing && m_Clip != null && isActiveAndEnabled && (m_Loop || Time.unscaledTime < m_Started + m_Clip.length); }
        }

        /// <summary>
        /// This stub does not start a disabled or inactive source and gives no warning, unlike
        /// Unity, which logs one.
        /// </summary>
        public void Play()
        {
            m_Playing = isActiveAndEnabled;
            m_Started = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
