// Stand-in for Unity's UnityEngine.Canvas: the root of a UI hierarchy; its settings are kept and read back, nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private Camera m_Camera;

        [SerializeField]
        private float m_PlaneDistance = 100f;

        [SerializeField]
        private int m_SortingOrder;

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public float planeDistance
        {
            get { return m_PlaneDistance; }
            set { m_PlaneDistance = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }
}
