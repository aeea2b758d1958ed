// Stands in for Unity's RectTransform: a Transform with a rectangle (anchors, pivot, size) within its parent's rectangle.
namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        Rect ParentRect { get { RectTransform p = m_Parent as RectTransform; return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect; } }

        /// <summary>The rectangle in local space: its size is sizeDelta plus the anchors' share of the parent's size.</summary>
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * pr.width;
                float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * pr.height;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        /// <summary>The pivot's position relative to the anchors' reference point.</summary>
        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference; Vector3 p = localPosition; return new Vector2(p.x - r.x, p.y - r.y); }
            set { Vector2 r = AnchorReference; localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
        }

        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(pr.x + pr.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                    pr.y + pr.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
            }
        }

        /// <summary>Called when a RectTransform is added to an object: it takes the place of the object's Transform, as in
        /// the engine, keeping the place in the hierarchy and the local position, rotation and scale.</summary>
        internal void Adopt()
        {
            GameObject go = m_GameObject;
            Transform old = go.m_Transform;
            go.m_Transform = this;
            if (old == null || ReferenceEquals(old, this)) return;
            go.m_Components.Remove(this);
            go.m_Components[go.m_Components.IndexOf(old)] = this;
            m_Parent = old.m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            foreach (Transform c in old.m_Children) { c.m_Parent = this; m_Children.Add(c); }
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            old.m_Destroyed = true;
        }
    }
}
