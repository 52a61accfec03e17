// Stand-in for the Unity UI's layout groups (LayoutGroup, HorizontalOrVerticalLayoutGroup, VerticalLayoutGroup):
// children placed top-left first with their preferred or expanded sizes, on request.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        protected Vector2 m_TotalPreferredSize;
        public float preferredWidth => m_TotalPreferredSize.x;
        public float preferredHeight => m_TotalPreferredSize.y;
        protected RectTransform rectTransform => transform as RectTransform;

        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                    if (transform.GetChild(i) is RectTransform r && r.gameObject.activeInHierarchy) list.Add(r);
                return list;
            }
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected static float PreferredSize(RectTransform child, int axis)
        {
            float size = 0f;
            foreach (var e in child.GetComponents<ILayoutElement>()) size = Mathf.Max(size, axis == 0 ? e.preferredWidth : e.preferredHeight);
            return size;
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            Vector2 aMin = rect.anchorMin, aMax = rect.anchorMax, sd = rect.sizeDelta;
            aMin[axis] = aMax[axis] = axis == 0 ? 0f : 1f;
            rect.anchorMin = aMin; rect.anchorMax = aMax;
            sd[axis] = size; rect.sizeDelta = sd;
            var ap = rect.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
            rect.anchoredPosition = ap;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true, childControlWidth = true, childControlHeight = true;

        float ChildSize(RectTransform child, int axis) =>
            (axis == 0 ? childControlWidth : childControlHeight) ? PreferredSize(child, axis) : child.sizeDelta[axis];

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            var children = rectChildren;
            bool across = isVertical ^ (axis == 1);
            float total = across || children.Count == 0 ? 0f : spacing * (children.Count - 1);
            foreach (var c in children) total = across ? Mathf.Max(total, ChildSize(c, axis)) : total + ChildSize(c, axis);
            m_TotalPreferredSize[axis] = total;
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            var children = rectChildren;
            float size = rectTransform.rect.size[axis];
            bool control = axis == 0 ? childControlWidth : childControlHeight;
            bool expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
            if (isVertical ^ (axis == 1))
            {
                foreach (var c in children)
                    SetChildAlongAxis(c, axis, 0f, control ? (expand ? size : Mathf.Min(size, PreferredSize(c, axis))) : c.sizeDelta[axis]);
                return;
            }
            float sum = 0f;
            foreach (var c in children) sum += ChildSize(c, axis);
            float room = size - spacing * Mathf.Max(0, children.Count - 1);
            float shrink = control && sum > room && sum > 0f ? Mathf.Max(0f, room) / sum : 1f;
            float extra = control && expand && room > sum && children.Count > 0 ? (room - sum) / children.Count : 0f;
            float pos = 0f;
            foreach (var c in children)
            {
                float s = ChildSize(c, axis) * shrink + extra;
                SetChildAlongAxis(c, axis, pos, s);
                pos += s + spacing;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() => CalcAlongAxis(0, true);
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }
}
