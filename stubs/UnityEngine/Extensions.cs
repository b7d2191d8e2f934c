// Stand-in for the engine-type helpers src calls that the engine stand-in lacks: RectTransform size helpers (GetWidth, SetHeight, SetSize ...),
// RectTransform.offsetMin, Transform.GetChildren and AnimatorStateInfo.tagHash (the views file gives states no tags, so a state's tag is its name).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineTypeExtensions
    {
        extension(RectTransform rectTransform)
        {
            /// <summary>Lower-left corner relative to the anchors, as Unity computes it.</summary>
            public Vector2 offsetMin
            {
                get
                {
                    Vector2 position = rectTransform.anchoredPosition;
                    return new Vector2(position.x - rectTransform.sizeDelta.x * rectTransform.pivot.x, position.y - rectTransform.sizeDelta.y * rectTransform.pivot.y);
                }
            }
        }

        extension(AnimatorStateInfo info)
        {
            public int tagHash
            {
                get { return info.shortNameHash; }
            }
        }

        public static float GetWidth(this RectTransform rectTransform)
        {
            return rectTransform.rect.width;
        }

        public static float GetHeight(this RectTransform rectTransform)
        {
            return rectTransform.rect.height;
        }

        public static void SetWidth(this RectTransform rectTransform, float width)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        public static void SetHeight(this RectTransform rectTransform, float height)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }

        public static void SetSize(this RectTransform rectTransform, Vector2 size)
        {
            rectTransform.SetWidth(size.x);
            rectTransform.SetHeight(size.y);
        }

        public static List<Transform> GetChildren(this Transform transform)
        {
            var children = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                children.Add(transform.GetChild(i));
            }
            return children;
        }
    }
}
