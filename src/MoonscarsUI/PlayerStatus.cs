using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    /// <summary>
    /// The HUD's health and mana bars: the health fill follows the player's health, and each
    /// available mana bar fills with its share of the mana. A shake jiggles a bar sideways for a
    /// short real-time moment, fading out, and puts it back where it rests; the mana shake can
    /// also light the bar's highlight for as long as it lasts.
    /// </summary>
    public class PlayerStatus : MonoBehaviour
    {
        [SerializeField] private Transform _healthBar;
        [SerializeField] private Transform _manaBar;
        [SerializeField] private GameObject _manaHighlight;
        [SerializeField] private Image _healthFill;
        [SerializeField] private Image[] _manaFills;

        [Header("Shake")]
        [SerializeField] private float _shakeDuration = 0.3f;
        [SerializeField] private float _shakeAmplitude = 4f;
        [SerializeField] private float _shakeFrequency = 25f;

        private Vector3 _healthBarRestPosition;
        private Vector3 _manaBarRestPosition;
        private Coroutine _healthShake;
        private Coroutine _manaShake;
        private HealthEntity _playerHealth;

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

        private void OnPlayerSpawned(PlayerController player)
        {
            if (_playerHealth != null)
            {
                _playerHealth.OnHealthChanged -= OnHealthChanged;
            }
            _playerHealth = player.HealthEntity;
            _playerHealth.OnHealthChanged += OnHealthChanged;
            OnHealthChanged(_playerHealth.CurrentHP, _playerHealth.MaxHP, 0f, HealthEntity.EHealthChangeType.Ignore, false);
        }

        private void OnHealthChanged(float current, int max, float delta, HealthEntity.EHealthChangeType type, bool isCrit)
        {
            _healthFill.fillAmount = current / max;
        }

        /// <summary>
        /// The fills stand for the whole of ManaMax, one bar a block; the bars beyond the
        /// available ones are hidden.
        /// </summary>
        private void OnManaChanged()
        {
            float manaInBars = PlayerInventory.Mana01 * PlayerInventory.ManaMaxAvailable01 * _manaFills.Length;
            for (int i = 0; i < _manaFills.Length; i++)
            {
                _manaFills[i].gameObject.SetActive(i < PlayerInventory.ManaBarsAvailable);
                _manaFills[i].fillAmount = Mathf.Clamp01(manaInBars - i);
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

        private void OnEnable()
        {
            Singleton<SceneController>.Instance.OnPlayerSpawned += OnPlayerSpawned;
            PlayerInventory.OnManaChanged += OnManaChanged;
            if (Singleton<SceneController>.Instance.Player != null)
            {
                OnPlayerSpawned(Singleton<SceneController>.Instance.Player);
            }
            OnManaChanged();
        }

        private void OnDisable()
        {
            Singleton<SceneController>.Instance.OnPlayerSpawned -= OnPlayerSpawned;
            PlayerInventory.OnManaChanged -= OnManaChanged;
            if (_playerHealth != null)
            {
                _playerHealth.OnHealthChanged -= OnHealthChanged;
                _playerHealth = null;
            }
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
