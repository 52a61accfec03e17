// Stand-in for the Unity UI's VerticalLayoutGroup: on request, children are stacked top first, each as wide as the group
// (or its preferred width) and as high as its preferred height, shrunk or spread to fill the group's height.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : UIBehaviour, ILayoutElement
    {
        public bool childForceExpandWidth = true, childForceExpandHeight = true;
        Vector2 m_Preferred;
        public float preferredWidth => m_Preferred.x;
        public float preferredHeight => m_Preferred.y;

        List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            for (int i = 0; i < transform.childCount; i++)
                if (transform.GetChild(i) is RectTransform r && r.gameObject.activeInHierarchy) list.Add(r);
            return list;
        }

        static float Preferred(RectTransform child, int axis)
        {
            float size = 0f;
            foreach (var e in child.GetComponents<ILayoutElement>()) size = Mathf.Max(size, axis == 0 ? e.preferredWidth : e.preferredHeight);
            return size;
        }

        public void CalculateLayoutInputHorizontal()
        {
            m_Preferred.x = 0f;
            foreach (var c in Children()) m_Preferred.x = Mathf.Max(m_Preferred.x, Preferred(c, 0));
        }
        public void CalculateLayoutInputVertical()
        {
            m_Preferred.y = 0f;
            foreach (var c in Children()) m_Preferred.y += Preferred(c, 1);
        }
        public void SetLayoutHorizontal()
        {
            float width = ((RectTransform)transform).rect.width;
            foreach (var c in Children()) Place(c, 0, 0f, childForceExpandWidth ? width : Mathf.Min(width, Preferred(c, 0)));
        }
        public void SetLayoutVertical()
        {
            var children = Children();
            float room = ((RectTransform)transform).rect.height, sum = 0f, pos = 0f;
            foreach (var c in children) sum += Preferred(c, 1);
            float shrink = sum > room && sum > 0f ? Mathf.Max(0f, room) / sum : 1f;
            float extra = childForceExpandHeight && room > sum && children.Count > 0 ? (room - sum) / children.Count : 0f;
            foreach (var c in children)
            {
                float s = Preferred(c, 1) * shrink + extra;
                Place(c, 1, pos, s);
                pos += s;
            }
        }

        // Anchors the child to the group's left (x) or top (y) edge and gives it that position and size along the axis.
        static void Place(RectTransform rect, int axis, float pos, float size)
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
}
