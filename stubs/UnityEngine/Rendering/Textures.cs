// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture and Sprite: sizes and rectangles only, no pixels.

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
    }

    public class Texture : Object
    {
        [SerializeField] private int _width;
        [SerializeField] private int _height;

        protected Texture()
        {
        }

        internal void StandInSetSize(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public int width => _width;

        public int height => _height;
    }

    public sealed class Texture2D : Texture
    {
        // For reflection-based copies only.
        private Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            StandInSetSize(width, height);
        }
    }

    public class RenderTexture : Texture
    {
        // For reflection-based copies only.
        private RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            StandInSetSize(width, height);
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D _texture;
        [SerializeField] private Rect _rect;
        [SerializeField] private Vector2 _pivot;
        [SerializeField] private float _pixelsPerUnit = 100f;

        /// <summary>
        /// A blank placeholder for missing art: a 1x1 texel texture at one texel per unit, pivot
        /// in the middle.
        /// </summary>
        public Sprite()
            : this(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f), 1f)
        {
        }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivotInTexels, float pixelsPerUnit)
        {
            _texture = texture;
            _rect = rect;
            _pivot = pivotInTexels;
            _pixelsPerUnit = pixelsPerUnit;
            name = string.Empty;
        }

        public Texture2D texture => _texture;

        public Rect rect => _rect;

        public Rect textureRect => _rect;

        /// <summary>
        /// The pivot in texels from the rect's bottom-left corner.
        /// </summary>
        public Vector2 pivot => _pivot;

        public float pixelsPerUnit => _pixelsPerUnit;

        /// <summary>
        /// Local bounds in world units around the pivot; the depth is 0.2 as the engine gives it.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                float ppu = _pixelsPerUnit != 0f ? _pixelsPerUnit : 1f;
                Vector3 center = new Vector3((_rect.width * 0.5f - _pivot.x) / ppu, (_rect.height * 0.5f - _pivot.y) / ppu, 0f);
                Vector3 size = new Vector3(_rect.width / ppu, _rect.height / ppu, 0.2f);
                return new Bounds(center, size);
            }
        }
    }
}
