// Stand-in for Unity's UnityEngine.UI.Image: a UI sprite with draw type and fill amount; the data reads back, nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private Type m_Type = Type.Simple;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Kept between 0 and 1, as in the engine.
        /// </summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Sizes the rectangle to the sprite's pixel size (one canvas unit per sprite pixel at
        /// the default 100 pixels per unit) and collapses the anchors to a point.
        /// </summary>
        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Sprite == null || rt == null)
            {
                return;
            }
            Rect spriteRect = m_Sprite.rect;
            float scale = m_Sprite.pixelsPerUnit / 100f;
            if (scale <= 0f)
            {
                scale = 1f;
            }
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(spriteRect.width / scale, spriteRect.height / scale);
        }
    }
}
