using System.Collections;
using UnityEngine;

namespace MoonscarsUI
{
    /// <summary>
    /// The HUD's health and mana bars. A shake jiggles a bar sideways for a short real-time moment,
    /// fading out, and puts it back where it rests; the mana shake can also light the bar's
    /// highlight for as long as it lasts.
    /// </summary>
    public class PlayerStatus : MonoBehaviour
    {
        [SerializeField] private Transform _healthBar;
        [SerializeField] private Transform _manaBar;
        [SerializeField] private GameObject _manaHighlight;

        [Header("Shake")]
        [SerializeField] private float _shakeDuration = 0.3f;
        [SerializeField] private float _shakeAmplitude = 4f;
        [SerializeField] private float _shakeFrequency = 30f;

        private Vector3 _healthBarRestPosition;
        private Vector3 _manaBarRestPosition;
        private Coroutine _healthShake;
        private Coroutine _manaShake;

        /// <summary>
        /// Does nothing while the HUD is hidden.
        /// </summary>
        public void ShakeManaBar(bool highlight)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            if (_manaShake != null)
            {
                StopCoroutine(_manaShake);
            }
            if (_manaHighlight != null)
            {
                _manaHighlight.SetActive(false);
            }
            _manaShake = StartCoroutine(CShake(_manaBar, _manaBarRestPosition, highlight ? _manaHighlight : null));
        }

        public void ShakeHealthBar()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            if (_healthShake != null)
            {
                StopCoroutine(_healthShake);
            }
            _healthShake = StartCoroutine(CShake(_healthBar, _healthBarRestPosition, null));
        }

        private IEnumerator CShake(Transform bar, Vector3 restPosition, GameObject highlight)
        {
            if (highlight != null)
            {
                highlight.SetActive(true);
            }

            // Unscaled, so a slow motion or pause does not stretch the shake.
            float start = Time.unscaledTime;
            while (Time.unscaledTime - start < _shakeDuration)
            {
                float t = (Time.unscaledTime - start) / _shakeDuration;
                float offset = Mathf.Sin((Time.unscaledTime - start) * _shakeFrequency * 2f * Mathf.PI) * _shakeAmplitude * (1f - t);
                if (bar != null)
                {
                    bar.localPosition = restPosition + new Vector3(offset, 0f, 0f);
                }
                yield return null;
            }

            if (bar != null)
            {
                bar.localPosition = restPosition;
            }
            if (highlight != null)
            {
                highlight.SetActive(false);
            }
        }

        private void Awake()
        {
            if (_healthBar != null)
            {
                _healthBarRestPosition = _healthBar.localPosition;
            }
            if (_manaBar != null)
            {
                _manaBarRestPosition = _manaBar.localPosition;
            }
            if (_manaHighlight != null)
            {
                _manaHighlight.SetActive(false);
            }
        }

        private void OnDisable()
        {
            // Coroutines stop with the object, so the bars are put back here.
            _healthShake = null;
            _manaShake = null;
            if (_healthBar != null)
            {
                _healthBar.localPosition = _healthBarRestPosition;
            }
            if (_manaBar != null)
            {
                _manaBar.localPosition = _manaBarRestPosition;
            }
            if (_manaHighlight != null)
            {
                _manaHighlight.SetActive(false);
            }
        }
    }
}
