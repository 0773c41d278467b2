// Stand-in for Unity's UnityEngine.U2D.SpriteShapeRenderer: a renderer whose tint colour is kept; nothing is drawn.
namespace UnityEngine.U2D
{
    public class SpriteShapeRenderer : Renderer
    {
        [SerializeField] private Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
