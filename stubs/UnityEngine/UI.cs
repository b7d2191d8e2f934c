// Stand-in for the Unity engine's UI components (UnityEngine.UI, Canvas): they hold their values; Button.onClick calls its
// listeners, Toggle.isOn calls onValueChanged, CrossFadeAlpha fades over time and a drag on a ScrollRect moves its content.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasRenderer : Component
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public float GetAlpha()
        {
            return m_Alpha;
        }

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        [NonSerialized]
        private Coroutine m_Fade;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)gameObject.AddComponent(typeof(RectTransform)); }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (m_Fade != null)
            {
                StopCoroutine(m_Fade);
                m_Fade = null;
            }
            CanvasRenderer target = canvasRenderer;
            if (duration <= 0f || !gameObject.activeInHierarchy)
            {
                target.SetAlpha(alpha);
                return;
            }
            m_Fade = StartCoroutine(Fade(target, target.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        private IEnumerator Fade(CanvasRenderer target, float from, float to, float duration, bool ignoreTimeScale)
        {
            for (float elapsed = 0f; elapsed < duration; )
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                target.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            target.SetAlpha(to);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Uses the sprite's rect in pixels as the size, unlike Unity, which divides it by the
        /// image's pixelsPerUnit and rounds.
        /// </summary>
        public void SetNativeSize()
        {
            if (m_Sprite != null)
            {
                RectTransform rect = rectTransform;
                rect.anchorMax = rect.anchorMin;
                rect.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = "";

        [SerializeField]
        private int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic
        {
            // Fills itself lazily from a Graphic on the same object. Unity sets the target only in
            // the editor's Reset, so at runtime an unset target stays null there.
            get
            {
                if (m_TargetGraphic == null)
                {
                    m_TargetGraphic = GetComponent<Graphic>();
                }
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        /// <summary>
        /// Only the component's own flag counts here, unlike Unity, which also gives false when a
        /// parent CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public Graphic graphic;

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField]
        [HideInInspector]
        private ToggleGroup m_Group;

        [SerializeField]
        private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.UnregisterToggle(this);
                }
                bool changed = m_Group != value;
                m_Group = value;
                RegisterInGroup(changed);
                PlayEffect(true);
            }
        }

        private void OnEnable()
        {
            RegisterInGroup(false);
            PlayEffect(true);
        }

        private void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
        }

        private void RegisterInGroup(bool notify)
        {
            if (m_Group != null && IsActive())
            {
                m_Group.RegisterToggle(this);
                if (notify && m_IsOn)
                {
                    m_Group.NotifyToggleOn(this);
                }
            }
        }

        private void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            PlayEffect(false);
            onValueChanged.Invoke(m_IsOn);
        }

        private void PlayEffect(bool instant)
        {
            if (graphic != null)
            {
                graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff;

        [NonSerialized]
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        /// <summary>
        /// A toggle that is null or not registered passes without error in this stub, unlike Unity,
        /// which throws an ArgumentException.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField]
        private string m_Text = "";

        /// <summary>
        /// Any text is kept except null, which becomes empty. Unity's InputField also applies its
        /// character limit and content-type validation.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private MovementType m_MovementType = MovementType.Elastic;

        [SerializeField]
        private bool m_Inertia = true;

        [SerializeField]
        private float m_DecelerationRate = 0.135f;

        [SerializeField]
        [HideInInspector]
        private RectTransform m_Viewport;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized]
        private Vector2 m_Velocity;

        [NonSerialized]
        private bool m_Dragging;

        [NonSerialized]
        private Vector2 m_PointerStartCursor;

        [NonSerialized]
        private Vector2 m_ContentStartPosition;

        [NonSerialized]
        private Vector2 m_PrevPosition;

        [NonSerialized]
        private Vector2 m_ContentMin, m_ContentMax, m_ViewMin, m_ViewMax;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public bool inertia
        {
            get { return m_Inertia; }
            set { m_Inertia = value; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        private RectTransform ViewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)gameObject.AddComponent(typeof(RectTransform)); }
        }

        private static float Axis(Vector2 v, int axis)
        {
            return axis == 0 ? v.x : v.y;
        }

        private static Vector2 WithAxis(Vector2 v, int axis, float value)
        {
            return axis == 0 ? new Vector2(value, v.y) : new Vector2(v.x, value);
        }

        private Vector2 ToView(Vector3 world)
        {
            return ViewRect.InverseTransformPoint(world);
        }

        private Vector2 ContentPosition
        {
            get { return ToView(m_Content.position); }
            set
            {
                Vector3 local = ViewRect.InverseTransformPoint(m_Content.position);
                m_Content.position = ViewRect.TransformPoint(new Vector3(value.x, value.y, local.z));
            }
        }

        // Content bounds in the view's space: the content's rect and its active children (what a layout would fit).
        private void UpdateBounds()
        {
            Rect view = ViewRect.rect;
            m_ViewMin = new Vector2(view.x, view.y);
            m_ViewMax = new Vector2(view.x + view.width, view.y + view.height);
            if (m_Content == null)
            {
                m_ContentMin = m_ViewMin;
                m_ContentMax = m_ViewMax;
                return;
            }
            m_ContentMin = new Vector2(float.MaxValue, float.MaxValue);
            m_ContentMax = new Vector2(float.MinValue, float.MinValue);
            Encapsulate(m_Content);
            // Unity's ScrollRect measures only the content's own rect, so children reaching
            // outside it widen the scroll range only in this stub.
            foreach (Transform child in m_Content.children)
            {
                if (child.gameObject.activeSelf)
                {
                    Encapsulate(child);
                }
            }
            Vector2 size = m_ContentMax - m_ContentMin;
            Vector2 viewSize = m_ViewMax - m_ViewMin;
            Vector2 pivot = m_Content.pivot;
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = Axis(viewSize, axis) - Axis(size, axis);
                if (excess > 0f)
                {
                    float shift = -excess * (Axis(pivot, axis) - 0.5f);
                    float center = (Axis(m_ContentMin, axis) + Axis(m_ContentMax, axis)) / 2f + shift;
                    m_ContentMin = WithAxis(m_ContentMin, axis, center - Axis(viewSize, axis) / 2f);
                    m_ContentMax = WithAxis(m_ContentMax, axis, center + Axis(viewSize, axis) / 2f);
                }
            }
        }

        private void Encapsulate(Transform t)
        {
            Rect r = t is RectTransform rt ? rt.rect : new Rect(0f, 0f, 0f, 0f);
            foreach (Vector2 corner in new[] { new Vector2(r.x, r.y), new Vector2(r.x + r.width, r.y + r.height), new Vector2(r.x, r.y + r.height), new Vector2(r.x + r.width, r.y) })
            {
                Vector2 p = ToView(t.TransformPoint(corner));
                m_ContentMin = new Vector2(Mathf.Min(m_ContentMin.x, p.x), Mathf.Min(m_ContentMin.y, p.y));
                m_ContentMax = new Vector2(Mathf.Max(m_ContentMax.x, p.x), Mathf.Max(m_ContentMax.y, p.y));
            }
        }

        private float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float hidden = Axis(m_ContentMax - m_ContentMin, axis) - Axis(m_ViewMax - m_ViewMin, axis);
            if (hidden <= 0f)
            {
                return Axis(m_ViewMin, axis) > Axis(m_ContentMin, axis) ? 1f : 0f;
            }
            return (Axis(m_ViewMin, axis) - Axis(m_ContentMin, axis)) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            UpdateBounds();
            float hidden = Axis(m_ContentMax - m_ContentMin, axis) - Axis(m_ViewMax - m_ViewMin, axis);
            float contentMin = Axis(m_ViewMin, axis) - value * hidden;
            Vector2 position = ContentPosition;
            float target = Axis(position, axis) + contentMin - Axis(m_ContentMin, axis);
            if (Mathf.Abs(Axis(position, axis) - target) > 0.01f)
            {
                ContentPosition = WithAxis(position, axis, target);
                m_Velocity = WithAxis(m_Velocity, axis, 0f);
            }
        }

        // How far the content must move back to cover the view after moving by delta (Elastic settles where Clamped stops).
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
            {
                return offset;
            }
            for (int axis = 0; axis < 2; axis++)
            {
                if (!(axis == 0 ? m_Horizontal : m_Vertical))
                {
                    continue;
                }
                float min = Axis(m_ContentMin, axis) + Axis(delta, axis);
                float max = Axis(m_ContentMax, axis) + Axis(delta, axis);
                if (min > Axis(m_ViewMin, axis))
                {
                    offset = WithAxis(offset, axis, Axis(m_ViewMin, axis) - min);
                }
                else if (max < Axis(m_ViewMax, axis))
                {
                    offset = WithAxis(offset, axis, Axis(m_ViewMax, axis) - max);
                }
            }
            return offset;
        }

        private void SetContentPosition(Vector2 position)
        {
            Vector2 current = ContentPosition;
            if (!m_Horizontal)
            {
                position.x = current.x;
            }
            if (!m_Vertical)
            {
                position.y = current.y;
            }
            if (position != current)
            {
                ContentPosition = position;
                UpdateBounds();
            }
        }

        private void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
        }

        /// <summary>
        /// Velocity left from an earlier fling is kept when a drag starts, unlike Unity, which
        /// zeroes it when a drag may begin.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            UpdateBounds();
            // Treats the screen position as a world point. Unity maps it with
            // RectTransformUtility.ScreenPointToLocalPointInRectangle and the event camera, so the
            // two agree only when screen and world units coincide.
            m_PointerStartCursor = ToView(eventData.position);
            m_ContentStartPosition = ContentPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            UpdateBounds();
            Vector2 position = m_ContentStartPosition + (ToView(eventData.position) - m_PointerStartCursor);
            // The whole offset is added for Elastic as well, so content stops at the edge just as
            // with Clamped. Unity lets Elastic content be pulled past the edge with rubber-band
            // resistance.
            position += CalculateOffset(position - ContentPosition);
            SetContentPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Dragging = false;
            }
        }

        private void LateUpdate()
        {
            float deltaTime = Time.unscaledDeltaTime;
            if (m_Content == null || deltaTime <= 0f)
            {
                return;
            }
            UpdateBounds();
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = ContentPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    float speed = Axis(m_Velocity, axis);
                    if (Axis(offset, axis) != 0f)
                    {
                        // Content outside the bounds jumps back in one frame, unlike Unity's
                        // Elastic mode, which eases it back with SmoothDamp over its elasticity
                        // time.
                        position = WithAxis(position, axis, Axis(position, axis) + Axis(offset, axis));
                        speed = 0f;
                    }
                    else if (m_Inertia)
                    {
                        speed *= (float)Math.Pow(m_DecelerationRate, deltaTime);
                        speed = Mathf.Abs(speed) < 1f ? 0f : speed;
                        position = WithAxis(position, axis, Axis(position, axis) + speed * deltaTime);
                    }
                    else
                    {
                        speed = 0f;
                    }
                    m_Velocity = WithAxis(m_Velocity, axis, speed);
                }
                position += CalculateOffset(position - ContentPosition);
                SetContentPosition(position);
            }
            if (m_Dragging && m_Inertia)
            {
                Vector2 newVelocity = (ContentPosition - m_PrevPosition) / deltaTime;
                m_Velocity = m_Velocity + (newVelocity - m_Velocity) * Mathf.Clamp01(deltaTime * 10f);
            }
            if (ContentPosition != m_PrevPosition)
            {
                m_PrevPosition = ContentPosition;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}
