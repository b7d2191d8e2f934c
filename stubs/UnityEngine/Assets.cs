// Stand-in for the Unity engine's art assets and renderers (UnityEngine.Sprite, Texture2D, Renderer, SpriteRenderer,
// ParticleSystem): they hold their values; a particle system plays, emits and stops on scaled time.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField]
        private int m_Width = 100;

        [SerializeField]
        private int m_Height = 100;

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// This stub keeps only the size; Unity also allocates the texture's pixel storage.
        /// </summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        private Texture2D()
        {
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField]
        private Texture2D m_Texture;

        [SerializeField]
        private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);

        [SerializeField]
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot };
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        private float m_Duration = 5f;

        [SerializeField]
        private bool m_Looping = true;

        [SerializeField]
        private float m_StartLifetime = 5f;

        [SerializeField]
        private bool m_PlayOnAwake = true;

        [NonSerialized]
        private bool m_Playing;

        [NonSerialized]
        private float m_PlayStart;

        [NonSerialized]
        private float m_AliveUntil = float.MinValue;

        public float duration
        {
            get { return m_Duration; }
        }

        public bool loop
        {
            get { return m_Looping; }
            set { m_Looping = value; }
        }

        public float startLifetime
        {
            get { return m_StartLifetime; }
            set { m_StartLifetime = value; }
        }

        private bool Emitting
        {
            get { return m_Playing && (m_Looping || Time.time < m_PlayStart + m_Duration); }
        }

        public bool isPlaying
        {
            get
            {
                float aliveUntil = m_Playing && !m_Looping ? Mathf.Max(m_AliveUntil, m_PlayStart + m_Duration + m_StartLifetime) : m_AliveUntil;
                return Emitting || Time.time < aliveUntil;
            }
        }

        public bool isStopped
        {
            get { return !isPlaying; }
        }

        private void Awake()
        {
            if (m_PlayOnAwake)
            {
                m_Playing = true;
                m_PlayStart = Time.time;
            }
        }

        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!system.Emitting)
                {
                    system.m_Playing = true;
                    system.m_PlayStart = Time.time;
                }
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (system.Emitting)
                {
                    system.m_AliveUntil = Mathf.Max(system.m_AliveUntil, Time.time + system.m_StartLifetime);
                }
                else if (system.m_Playing && !system.m_Looping)
                {
                    system.m_AliveUntil = Mathf.Max(system.m_AliveUntil, system.m_PlayStart + system.m_Duration + system.m_StartLifetime);
                }
                system.m_Playing = false;
            }
        }

        /// <summary>
        /// This stub spawns no particles: a positive count only keeps isPlaying true for one start
        /// lifetime, while Unity creates that many particles.
        /// </summary>
        public void Emit(int count)
        {
            if (count > 0)
            {
                m_AliveUntil = Mathf.Max(m_AliveUntil, Time.time + m_StartLifetime);
            }
        }
    }
}
