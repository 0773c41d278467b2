/*
 * Slides a letterbox's top and bottom bars in or out together over unscaled time. The top bar's
 * height, read in Awake, is the offscreen distance. Slide restarts the motion from the top bar's
 * current position and first runs any interrupted slide's callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MoonscarsUI
{
    public class LetterBoxController : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _topPart;

        [SerializeField]
        private RectTransform _bottomPart;

        private Coroutine _fadeCoroutine;
        private float _boxHeight;

        //Track on complete to force execution on scene unload or similar situations.
        private Action _activeOnComplete;

        /// <summary>
        /// With enabled true the bars move to y 0; with false the top bar moves up and the bottom
        /// bar moves down by the bar height. A new call stops the slide already running.
        /// </summary>
        public void Slide(bool enabled, float duration, Action onCompleted = null)
        {
            if (_fadeCoroutine != null)
            {
                StopCoroutine(_fadeCoroutine);
            }

            _fadeCoroutine = StartCoroutine(CSlide(enabled, duration, onCompleted));
        }

        private IEnumerator CSlide(bool enabled, float duration, Action onCompleted = null)
        {
            _activeOnComplete?.Invoke();
            _activeOnComplete = onCompleted;

            var startPos = _topPart.anchoredPosition.y;
            var endPos = enabled ? 0 : _boxHeight;
            var startTime = Time.unscaledTime;
            var endTime = startTime + duration;

            // Only y is animated, and x is set to 0 for both bars.
            Vector2 newPos = Vector2.zero;

            for(var time = Time.unscaledTime; time < endTime; time = Time.unscaledTime)
            {
                var normTime = Mathf.InverseLerp(startTime, endTime, time);
                newPos.y = Mathf.Lerp(startPos, endPos, normTime);
                _topPart.anchoredPosition = newPos;
                // The bottom bar mirrors the top bar: with a height of 80, the top bar at 80 puts
                // the bottom bar at -80.
                _bottomPart.anchoredPosition = -newPos;
                yield return null;
            }

            newPos.y = endPos;
            _topPart.anchoredPosition = newPos;
            _bottomPart.anchoredPosition = -newPos;
            _fadeCoroutine = null;

            _activeOnComplete = null;
            onCompleted?.Invoke();
        }

        private void Awake()
        {
            _boxHeight = _topPart.rect.height;
        }
    }
}
