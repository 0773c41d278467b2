// Stand-in for Unity's UnityEngine.Camera: view settings kept as data, and the screen/viewport/world conversions computed from the transform, the view size and the screen size.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private bool _orthographic;
        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private float _fieldOfView = 60f;
        [SerializeField] private float _nearClipPlane = 0.3f;
        [SerializeField] private Color _backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        [SerializeField] private RenderTexture _targetTexture;

        [NonSerialized] private bool _aspectSet;
        [NonSerialized] private float _aspect;

        /// <summary>
        /// The first enabled camera tagged "MainCamera", else the first enabled camera, else null.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera == null || !camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                    if (first == null)
                    {
                        first = camera;
                    }
                }
                return first;
            }
        }

        public bool orthographic
        {
            get { return _orthographic; }
            set { _orthographic = value; }
        }

        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        public Color backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        public RenderTexture targetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        /// <summary>
        /// The target texture's size, else the screen's.
        /// </summary>
        public int pixelWidth => _targetTexture != null ? _targetTexture.width : Screen.width;

        public int pixelHeight => _targetTexture != null ? _targetTexture.height : Screen.height;

        /// <summary>
        /// Width over height of the view until set; a set value stays until ResetAspect.
        /// </summary>
        public float aspect
        {
            get
            {
                if (_aspectSet)
                {
                    return _aspect;
                }
                int h = pixelHeight;
                return h != 0 ? (float)pixelWidth / h : 0f;
            }
            set
            {
                _aspect = value;
                _aspectSet = true;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float halfHeight = HalfViewHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3(local.x / (2f * halfWidth) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfViewHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.TransformPoint(local);
        }

        /// <summary>
        /// A ray from the near plane: along the view direction for an orthographic camera, away
        /// from the camera's position for a perspective one.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewport(position);
            Vector3 origin = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, _nearClipPlane));
            Vector3 direction;
            if (_orthographic)
            {
                direction = transform.forward;
            }
            else
            {
                Vector3 eye = transform.position;
                Vector3 d = new Vector3(origin.x - eye.x, origin.y - eye.y, origin.z - eye.z);
                float length = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
                direction = length > 0f ? new Vector3(d.x / length, d.y / length, d.z / length) : transform.forward;
            }
            return new Ray(origin, direction);
        }

        private Vector3 ScreenToViewport(Vector3 position)
        {
            int w = pixelWidth;
            int h = pixelHeight;
            return new Vector3(w != 0 ? position.x / w : 0f, h != 0 ? position.y / h : 0f, position.z);
        }

        /// <summary>
        /// Half the view's height at a distance along the view: fixed when orthographic, growing
        /// with the distance through the field of view otherwise.
        /// </summary>
        private float HalfViewHeightAt(float distance)
        {
            if (_orthographic)
            {
                return _orthographicSize;
            }
            return distance * (float)Math.Tan(_fieldOfView * 0.5 * Math.PI / 180.0);
        }
    }
}
