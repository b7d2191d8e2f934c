// Stand-in for the Unity engine's event system (UnityEngine.EventSystems): pointer data, handler interfaces, and a simulated drag for hosts and tests.
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public bool dragging { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        public static EventSystem current
        {
            get { return s_Current != null ? s_Current : null; }
            set { s_Current = value; }
        }

        private void OnEnable()
        {
            if (current == null)
            {
                s_Current = this;
            }
        }

        private void OnDisable()
        {
            // Disabling the current one leaves current null even if another is enabled, whereas
            // Unity keeps a list of enabled event systems and falls back to the next.
            if (s_Current == this)
            {
                s_Current = null;
            }
        }

        /// <summary>
        /// Unity has no such method: it splits delta evenly over at least one frame and runs one
        /// engine frame after each OnDrag.
        /// </summary>
        public static void SimulateDrag(Component target, Vector2 delta, int frames)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target), "Nothing to drag");
            }
            frames = Math.Max(1, frames);
            Vector2 start = target.transform.position;
            PointerEventData data = new PointerEventData(current) { position = start, pressPosition = start, dragging = true };
            Send<IBeginDragHandler>(target.gameObject, h => h.OnBeginDrag(data));
            Vector2 step = delta / frames;
            for (int i = 0; i < frames; i++)
            {
                data.position += step;
                data.delta = step;
                Send<IDragHandler>(target.gameObject, h => h.OnDrag(data));
                EngineLoop.Frame();
            }
            data.delta = Vector2.zero;
            data.dragging = false;
            Send<IEndDragHandler>(target.gameObject, h => h.OnEndDrag(data));
        }

        private static void Send<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            foreach (T handler in go.GetComponents<T>())
            {
                if (!(handler is Behaviour b) || b.isActiveAndEnabled)
                {
                    call(handler);
                }
            }
        }
    }
}
