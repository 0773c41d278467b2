// Stand-in for Unity's UnityEngine.UI.CanvasScaler: the canvas scaling settings are kept and read back; nothing is scaled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        protected float m_MatchWidthOrHeight = 0f;

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }
    }
}
