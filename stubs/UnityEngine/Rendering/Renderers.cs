// Stand-in for Unity's UnityEngine.Renderer, SpriteRenderer, LineRenderer, TrailRenderer and TextMesh: data holders, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple = 0,
        Tiled = 2,
    }

    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
    }

    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _sharedMaterials = new Material[0];

        // Materials this renderer made (or was given through .material), which it does not copy
        // again. Not serialized: a clone copies on its first .material read, as the engine does.
        [NonSerialized] private HashSet<Material> _ownMaterials;
        [NonSerialized] private MaterialPropertyBlock _propertyBlock;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterials != null && _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set
            {
                if (_sharedMaterials == null || _sharedMaterials.Length == 0)
                {
                    _sharedMaterials = new Material[1];
                }
                _sharedMaterials[0] = value;
            }
        }

        /// <summary>
        /// The first material, copied for this renderer on first use so changes stay on it. A
        /// renderer without any material gets a blank one (the engine's default material).
        /// </summary>
        public Material material
        {
            get
            {
                if (_sharedMaterials == null || _sharedMaterials.Length == 0)
                {
                    _sharedMaterials = new Material[1];
                }
                _sharedMaterials[0] = OwnCopy(_sharedMaterials[0]);
                return _sharedMaterials[0];
            }
            set
            {
                sharedMaterial = value;
                if (value != null)
                {
                    OwnMaterials.Add(value);
                }
            }
        }

        private HashSet<Material> OwnMaterials => _ownMaterials ?? (_ownMaterials = new HashSet<Material>());

        private Material OwnCopy(Material shared)
        {
            if (shared == null)
            {
                Material blank = new Material(Shader.Find("Sprites/Default"));
                blank.name = "Default-Material (Instance)";
                OwnMaterials.Add(blank);
                return blank;
            }
            if (OwnMaterials.Contains(shared))
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            OwnMaterials.Add(copy);
            return copy;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }
            properties.Properties.CopyFrom(_propertyBlock != null ? _propertyBlock.Properties : null);
        }

        /// <summary>
        /// Keeps a copy of the block; null removes it.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                _propertyBlock = null;
                return;
            }
            if (_propertyBlock == null)
            {
                _propertyBlock = new MaterialPropertyBlock();
            }
            _propertyBlock.Properties.CopyFrom(properties.Properties);
        }

        /// <summary>
        /// World-space box: the renderer's local box (StandInLocalBounds) through the transform.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = StandInLocalBounds();
                Transform t = transform;
                Vector3 e = local.size * 0.5f;
                Bounds world = new Bounds(t.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(
                        local.center.x + ((i & 1) != 0 ? e.x : -e.x),
                        local.center.y + ((i & 2) != 0 ? e.y : -e.y),
                        local.center.z + ((i & 4) != 0 ? e.z : -e.z));
                    world.Encapsulate(t.TransformPoint(corner));
                }
                return world;
            }
        }

        /// <summary>
        /// The box in the renderer's own space; a plain renderer has no size.
        /// </summary>
        internal virtual Bounds StandInLocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _flipX;
        [SerializeField] private bool _flipY;
        [SerializeField] private SpriteDrawMode _drawMode = SpriteDrawMode.Simple;
        [SerializeField] private Vector2 _size = Vector2.one;
        [SerializeField] private SpriteMaskInteraction _maskInteraction = SpriteMaskInteraction.None;

        /// <summary>
        /// In Simple draw mode the size follows the sprite.
        /// </summary>
        public Sprite sprite
        {
            get { return _sprite; }
            set
            {
                _sprite = value;
                if (_drawMode == SpriteDrawMode.Simple && value != null)
                {
                    Vector3 spriteSize = value.bounds.size;
                    _size = new Vector2(spriteSize.x, spriteSize.y);
                }
            }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool flipX
        {
            get { return _flipX; }
            set { _flipX = value; }
        }

        public bool flipY
        {
            get { return _flipY; }
            set { _flipY = value; }
        }

        public SpriteDrawMode drawMode
        {
            get { return _drawMode; }
            set { _drawMode = value; }
        }

        public Vector2 size
        {
            get { return _size; }
            set { _size = value; }
        }

        public SpriteMaskInteraction maskInteraction
        {
            get { return _maskInteraction; }
            set { _maskInteraction = value; }
        }

        /// <summary>
        /// The sprite's box (Simple) or the size around the sprite's pivot (Sliced, Tiled),
        /// mirrored by the flips; no sprite gives no size.
        /// </summary>
        internal override Bounds StandInLocalBounds()
        {
            if (_sprite == null)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            Vector3 center;
            Vector3 boxSize;
            if (_drawMode == SpriteDrawMode.Simple)
            {
                Bounds spriteBounds = _sprite.bounds;
                center = spriteBounds.center;
                boxSize = spriteBounds.size;
            }
            else
            {
                Rect rect = _sprite.rect;
                float pivotX = rect.width != 0f ? _sprite.pivot.x / rect.width : 0.5f;
                float pivotY = rect.height != 0f ? _sprite.pivot.y / rect.height : 0.5f;
                center = new Vector3((0.5f - pivotX) * _size.x, (0.5f - pivotY) * _size.y, 0f);
                boxSize = new Vector3(_size.x, _size.y, 0.2f);
            }
            if (_flipX)
            {
                center.x = -center.x;
            }
            if (_flipY)
            {
                center.y = -center.y;
            }
            return new Bounds(center, boxSize);
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] _positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
        [SerializeField] private Gradient _colorGradient = new Gradient();
        [SerializeField] private Color _endColor = Color.white;

        private Vector3[] Positions => _positions ?? (_positions = new Vector3[0]);

        /// <summary>
        /// Nothing in this class can change how many positions there are, so only indices 0 and 1
        /// can ever be set, and any higher index logs the error below. Unity's LineRenderer can
        /// change that number through positionCount.
        /// </summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            Positions[index] = position;
        }

        public Gradient colorGradient
        {
            get { return _colorGradient; }
            set { _colorGradient = value; }
        }

        public Color endColor
        {
            get { return _endColor; }
            set { _endColor = value; }
        }
    }

    public sealed class TrailRenderer : Renderer
    {
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] private Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
