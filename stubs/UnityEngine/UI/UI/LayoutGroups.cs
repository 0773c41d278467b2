// Stand-in for Unity's UnityEngine.UI layout components (LayoutGroup, HorizontalLayoutGroup, VerticalLayoutGroup, GridLayoutGroup, ContentSizeFitter, RectOffset): the groups place their enabled children in a row, a column or a grid from the top-left corner; the size fitter is settings only.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField]
        private int m_Left;

        [SerializeField]
        private int m_Right;

        [SerializeField]
        private int m_Top;

        [SerializeField]
        private int m_Bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            m_Left = left;
            m_Right = right;
            m_Top = top;
            m_Bottom = bottom;
        }

        public int left
        {
            get { return m_Left; }
            set { m_Left = value; }
        }

        public int right
        {
            get { return m_Right; }
            set { m_Right = value; }
        }

        public int top
        {
            get { return m_Top; }
            set { m_Top = value; }
        }

        public int bottom
        {
            get { return m_Bottom; }
            set { m_Bottom = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        /// <summary>
        /// The engine lays a group out again before drawing a frame in which its children were
        /// added, removed or switched; here each frame's LateUpdate places the children that are
        /// on and not being destroyed, from the top-left corner inside the padding.
        /// </summary>
        private void LateUpdate()
        {
            Rect area = ((RectTransform)transform).rect;
            List<RectTransform> children = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                if (child is RectTransform rect && child.gameObject.activeSelf && !child.gameObject.m_DestroyPending)
                {
                    children.Add(rect);
                }
            }
            SetLayout(children, new Vector2(area.xMin + m_Padding.left, area.yMax - m_Padding.top));
        }

        protected abstract void SetLayout(List<RectTransform> children, Vector2 corner);

        /// <summary>Moves the child so that its rectangle's top-left corner is at the point.</summary>
        protected static void SetChildCorner(RectTransform child, Vector2 corner)
        {
            Rect rect = child.rect;
            child.localPosition = new Vector3(corner.x - rect.xMin, corner.y - rect.yMax, child.localPosition.z);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        /// <summary>Each child after the one before, at its own size.</summary>
        protected void SetChildrenAlongAxis(List<RectTransform> children, Vector2 corner, bool isVertical)
        {
            foreach (RectTransform child in children)
            {
                SetChildCorner(child, corner);
                corner += isVertical ? new Vector2(0f, -child.rect.height) : new Vector2(child.rect.width, 0f);
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override void SetLayout(List<RectTransform> children, Vector2 corner)
        {
            SetChildrenAlongAxis(children, corner, false);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override void SetLayout(List<RectTransform> children, Vector2 corner)
        {
            SetChildrenAlongAxis(children, corner, true);
        }
    }

    /// <summary>
    /// Cells of one size, row by row: a fixed number of columns, or as many as the width holds.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1
        }

        [SerializeField]
        protected Vector2 m_CellSize = new Vector2(100f, 100f);

        [SerializeField]
        protected Constraint m_Constraint = Constraint.Flexible;

        [SerializeField]
        protected int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Constraint constraint
        {
            get { return m_Constraint; }
            set { m_Constraint = value; }
        }

        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = value; }
        }

        protected override void SetLayout(List<RectTransform> children, Vector2 corner)
        {
            float width = ((RectTransform)transform).rect.width - m_Padding.left - m_Padding.right;
            int columns = m_Constraint == Constraint.FixedColumnCount ? m_ConstraintCount : Mathf.Max(1, (int)(width / m_CellSize.x));
            for (int i = 0; i < children.Count; i++)
            {
                children[i].sizeDelta = m_CellSize;
                SetChildCorner(children[i], corner + new Vector2(i % columns * m_CellSize.x, -(i / columns) * m_CellSize.y));
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        [SerializeField]
        protected FitMode m_HorizontalFit = FitMode.Unconstrained;

        public FitMode horizontalFit
        {
            get { return m_HorizontalFit; }
            set { m_HorizontalFit = value; }
        }
    }
}
