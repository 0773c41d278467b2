/*
 * Displays a unit's health as layered fill bars tied to a HealthEntity through its events. Init
 * subscribes and optionally sizes the bar. OnHealthChanged sets the main fill at once, while
 * Update eases the delayed bar toward it, so recent damage shows as a trailing segment. After a
 * critical hit that segment is tinted with the crit color, which fades back to normal. The bar
 * starts transparent and fades in either on enable or on the first non-heal change, depending on
 * _fadeInOnEnable. On death it fades out and deactivates. Clear removes the subscriptions and runs
 * on death and on destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class UnitHealthbar : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup _canvasGroup;

        [SerializeField]
        private float _fadeDuration;
        [SerializeField]
        private bool _fadeInOnEnable;

        [SerializeField]
        private RectTransform _backgroundRT;

        [Space, SerializeField]
        private Image _delayedBar;
        [SerializeField]
        private Image _buffBar;
        [SerializeField]
        private Image _critBar;
        [SerializeField]
        private Image _healthBar;
        /// <summary>
        /// Fill units per second, where a full bar is 1. With delayed fill 1.0, health fill 0.6 and
        /// speed 1, the delayed bar catches up in 0.4 seconds of scaled time.
        /// </summary>
        [SerializeField]
        private float _delaySpeed = 1f;
        [SerializeField]
        private float _critFadeDuration = 0.2f;

        [Space, SerializeField]
        private Image _frameImage;


        [SerializeField]
        private Color _critBarColor;
        
        [SerializeField]
        private Color _delayedBarColor;

        [Space, SerializeField]
        private BuildupIndicatorController _buildupIndicatorController;

        [Space, SerializeField]
        private GameObject _gildedIcon;
        [SerializeField]
        private GameObject _gildedIconBreak;

        private HealthEntity _healthEntity;
        /// <summary>
        /// Makes the first-damage fade-in happen at most once per bar.
        /// </summary>
        private bool _receivedFirstDamage;
        private bool _isEnraged;
        
        private Coroutine _critCoroutine;

        public void Init(HealthEntity healthEntity)
        {
            if (_frameImage != null)
            {
                _frameImage.gameObject.SetActive(healthEntity.GetIsGolden());
            }
            _healthEntity = healthEntity;
            _healthEntity.OnDeath += OnDeath;
            _healthEntity.OnHealthChanged += OnHealthChanged;
            if (_gildedIcon != null)
            {
                _gildedIcon.SetActive(_healthEntity.IsGilded);
            }
            _healthEntity.OnGildedStatusChanged += OnHealthEntityGildedStatusChanged;

            // The bar's width matches maximum health: a MaxHP of 120 gives a width of 120 units.
            if (healthEntity.HealthbarAutoScale)
            {
                var newSizeDelta = _backgroundRT.sizeDelta;
                newSizeDelta.x = _healthEntity.MaxHP;
                _backgroundRT.sizeDelta = newSizeDelta;
            }

            if (_buildupIndicatorController != null)
            {
                _buildupIndicatorController.Init(healthEntity);
            }
        }

        public void Clear()
        {
            if (_healthEntity != null)
            {
                _healthEntity.OnDeath -= OnDeath;
                _healthEntity.OnHealthChanged -= OnHealthChanged;
                _healthEntity.OnGildedStatusChanged -= OnHealthEntityGildedStatusChanged;
            }
            // Null marks the bar as unbound, and OnHealthChanged checks this before touching
            // anything.
            _healthEntity = null;
        }

        /// <summary>
        /// Always runs from 0 to 1, or from 1 to 0, whatever the current alpha, in scaled time. The
        /// last value is snapped because the loop can end between frames. A fade-out deactivates
        /// the object, which also stops its other coroutines.
        /// </summary>
        private IEnumerator CFade(bool isIn)
        {
            float timeStart = Time.time;
            float timeEnd = timeStart + _fadeDuration;

            for (float t = Time.time; t <= timeEnd; t = Time.time)
            {
                float inverted = Mathf.InverseLerp(timeStart, timeEnd, t);
                if (!isIn)
                {
                    inverted = 1f - inverted;
                }
                _canvasGroup.alpha = inverted;
                yield return null;
            }

            _canvasGroup.alpha = isIn ? 1f : 0f;
            if (!isIn)
            {
                gameObject.SetActive(false);
            }
        }


        private IEnumerator CFadeFrameEnraged()
        {
            yield return null;
        }

        private IEnumerator CFadeCrit()
        {
            float timeStart = Time.time;
            float timeEnd = timeStart + _critFadeDuration;

            for (float t = Time.time; t <= timeEnd; t = Time.time)
            {
                // Blends the delayed bar from the crit color to its normal color over
                // _critFadeDuration.
                _delayedBar.color = Color.Lerp(_critBarColor, _delayedBarColor, Mathf.InverseLerp(timeStart, timeEnd, t));
                yield return null;
            }

            _delayedBar.color = _delayedBarColor;

            _critCoroutine = null;
        }

        private void OnHealthChanged(float current, int max, float delta, HealthEntity.EHealthChangeType type, bool isCrit)
        {
            // A death raised inside the same health change has already cleared this bar.
            if (_healthEntity == null)
                return;
            // The fill is a fraction of maximum health: 30 of 120 gives 0.25. Current is a float,
            // so the division is not an integer division.
            float newFill = current / max;
            _healthBar.fillAmount = newFill;

            // The flag is set even when no fade starts, for example when the object is inactive,
            // so a later hit never triggers the fade.
            if (!_receivedFirstDamage && type != HealthEntity.EHealthChangeType.Heal)
            {
                if (!_fadeInOnEnable)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(CFade(true));
                    }
                }
                _receivedFirstDamage = true;
            }
            // EnragedThreshold is compared against the fill fraction. Only the first crossing
            // starts the frame coroutine, because _isEnraged is not cleared here.
            if (newFill < Constants.AI.EnragedThreshold && _healthEntity.HealthbarShowEnraged)
            {
                if (!_isEnraged)
                {
                    _isEnraged = true;
                    StartCoroutine(CFadeFrameEnraged());
                }
            }

            if (isCrit)
            {
                // Unity refuses to start a coroutine on an inactive object, so crits taken while
                // the bar is hidden get no tint.
                if (gameObject.activeInHierarchy)
                {
                    _critCoroutine = StartCoroutine(CFadeCrit());
                }
            }
        }

        /// <summary>
        /// The fill is zeroed and the bar unbound before the fade-out starts. Update keeps draining
        /// the delayed bar toward zero meanwhile.
        /// </summary>
        private void OnDeath(int anim)
        {
            _healthBar.fillAmount = 0f;
            Clear();
            StartCoroutine(CFade(false));
        }

        private void OnHealthEntityGildedStatusChanged(bool newStatus)
        {
            if (_frameImage != null)
            {
                _frameImage.gameObject.SetActive(newStatus);
            }
            if (_gildedIcon != null)
            {
                _gildedIcon.SetActive(newStatus);
            }
            // The break icon is switched on only when gilding is lost and is not switched off
            // here.
            if (!newStatus)
            {
                if (_gildedIconBreak != null)
                {
                    _gildedIconBreak.SetActive(true);
                }
            }
        }

        private void Awake()
        {
            // The bar stays invisible until one of the fades raises the alpha.
            _canvasGroup.alpha = 0f;
        }

        private void OnDestroy()
        {
            Clear();
        }

        private void OnEnable()
        {
            // Both fills reset to full each time the bar is enabled, so a reused bar does not show
            // the previous unit's health.
            _delayedBar.fillAmount = _healthBar.fillAmount = 1f;
            if (_fadeInOnEnable)
            {
                StartCoroutine(CFade(true));
            }
        }
        private void Update()
        {
            // The delayed bar moves toward the health fill at a fixed rate, never overshooting. It
            // also rises with heals.
            _delayedBar.fillAmount = Mathf.MoveTowards(_delayedBar.fillAmount, _healthBar.fillAmount, _delaySpeed * Time.deltaTime);
        }
    }
}
