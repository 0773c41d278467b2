// Stand-in for the UI Extensions package's UnityEngine.UI.Extensions.UILineRenderer: a UI line through points; points and thickness read back, nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField]
        private Vector2[] m_points;

        [SerializeField]
        private float lineThickness = 2f;

        public Vector2[] Points
        {
            get { return m_points; }
            set { m_points = value; }
        }

        public float LineThickness
        {
            get { return lineThickness; }
            set { lineThickness = value; }
        }
    }
}
