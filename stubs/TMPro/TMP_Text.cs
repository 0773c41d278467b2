// Stand-in for TextMesh Pro's TMPro.TMP_Text: the base of TextMesh Pro labels; text, size, sprite asset and font read back, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = string.Empty;

        [SerializeField]
        protected TMP_SpriteAsset m_spriteAsset;

        [SerializeField]
        protected TMP_FontAsset m_fontAsset;

        [SerializeField]
        protected float m_fontSize = 36f;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public TMP_SpriteAsset spriteAsset
        {
            get { return m_spriteAsset; }
            set { m_spriteAsset = value; }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set { m_fontAsset = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }
}
