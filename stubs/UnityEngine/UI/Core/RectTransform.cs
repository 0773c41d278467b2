// Stand-in for Unity's UnityEngine.RectTransform: a Transform with a rectangle (anchors, pivot, size) inside its parent's rectangle.
namespace UnityEngine
{
    /// <summary>
    /// The anchored position is the pivot's offset from the anchor reference point in the
    /// parent's rectangle, so it is read from and written to the local position. The rectangle is
    /// the size delta plus the part of the parent's size spanned by the anchors, placed around
    /// the pivot.
    /// </summary>
    public class RectTransform : Transform
    {
        [SerializeField]
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        [SerializeField]
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { SetAnchors(value, m_AnchorMax); }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { SetAnchors(m_AnchorMin, value); }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set
            {
                // The rectangle moves around the pivot; the pivot's position stays.
                Vector2 anchored = anchoredPosition;
                m_Pivot = value;
                anchoredPosition = anchored;
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = localPosition;
                return new Vector2(local.x, local.y) - AnchorReferencePoint();
            }
            set
            {
                Vector2 position = value + AnchorReferencePoint();
                localPosition = new Vector3(position.x, position.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private void SetAnchors(Vector2 min, Vector2 max)
        {
            Vector2 anchored = anchoredPosition;
            m_AnchorMin = min;
            m_AnchorMax = max;
            anchoredPosition = anchored;
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = parent as RectTransform;
            return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
        }

        private Vector2 Size()
        {
            Rect parentRect = ParentRect();
            return new Vector2(
                m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * parentRect.width,
                m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * parentRect.height);
        }

        /// <summary>
        /// Where the pivot sits, in the parent's local space, when the anchored position is zero.
        /// </summary>
        private Vector2 AnchorReferencePoint()
        {
            Rect parentRect = ParentRect();
            float x = parentRect.x + parentRect.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x);
            float y = parentRect.y + parentRect.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return new Vector2(x, y);
        }
    }
}
