/*
 * Checks the screen aspect ratio once per second of unscaled time and sets the CanvasScaler to
 * match height (1) at 1.77 or wider, or width (0) below that. OnEnable seeds the last aspect as
 * 16:9, so on a 16:9 screen the first check sees no change and the inspector's match value stays.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class CanvasAspectRatio : MonoBehaviour
    {
        [SerializeField] private CanvasScaler _canvasScaler;

        private float _previousAspect;

        private const float _perfectAspect = 1.77f;
        private const float _checkInterval = 1.0f;

        private float _nextCheckTime;

        private void OnEnable()
        {
            _previousAspect = 16f / 9f;
            // Makes the first check run on the next Update.
            _nextCheckTime = Time.unscaledTime;
        }

        private void Update()
        {
            if (Time.unscaledTime >= _nextCheckTime)
            {
                _nextCheckTime = Time.unscaledTime + _checkInterval;

                float aspect = ((float)Screen.width) / Screen.height;

                if (Mathf.Approximately(aspect, _previousAspect) == false)
                {
                    _previousAspect = aspect;

                    Debug.Log("new aspect detected: " + aspect);

                    // For example, 2560x1080 gives about 2.37, which matches height; 1024x768
                    // gives about 1.33, which matches width.
                    _canvasScaler.matchWidthOrHeight = aspect >= _perfectAspect ? 1f : 0f;
                }
            }
        }
    }
}
