/*
 * Shows a hint panel by fading its CanvasGroup while the player stands inside a PlayerTrigger. It
 * also mirrors the trigger's hold progress in a fill image. Entering fades in only while game
 * input is enabled, and leaving fades out. Locking controls fades the hint out, and unlocking
 * fades it back in if the player is still inside. At most one fade coroutine runs at a time. Each
 * fade starts from the current alpha, so an interrupted fade carries on smoothly in the new
 * direction. Trigger events are subscribed for the object's whole lifetime, while the
 * controls-lock event is subscribed only while enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HintInteractable : MonoBehaviour
{
    [SerializeField]
    private PlayerTrigger _playerTrigger;
    [SerializeField]
    private CanvasGroup _canvasGroup;
    [SerializeField]
    private float _fadeDuration = 0.25f;
    [SerializeField]
    private Image _holdProgressImage;
    [SerializeField]
    private GameObject _fillBorder;

    private Coroutine _coroutine;
    private bool _playerInside;

    /// <summary>
    /// Uses unscaled time, so fades still progress while the time scale is zero.
    /// </summary>
    private IEnumerator CFade(float target)
    {
        float timeStart = Time.unscaledTime;
        float timeEnd = timeStart + _fadeDuration;
        float alphaStart = _canvasGroup.alpha;

        // For example, with duration 0.25 and alpha going from 0.4 to 1, the halfway point in time
        // gives alpha 0.7.
        while (Time.unscaledTime < timeEnd)
        {
            float t = Mathf.InverseLerp(timeStart, timeEnd, Time.unscaledTime);
            _canvasGroup.alpha = Mathf.Lerp(alphaStart, target, t);
            yield return null;
        }

        // Snaps to the exact target after the loop and clears the handle, so later calls know no
        // fade is running.
        _canvasGroup.alpha = target;
        _coroutine = null;
    }

    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        if (Singleton<PlayerInputFacade>.Instance.GameInputEnabled)
        {
            // Stops any running fade first, so two coroutines never drive the alpha in opposite
            // directions.
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            // StartCoroutine cannot run on an inactive object, so the fade is skipped then and the
            // alpha is left unchanged.
            if (gameObject.activeInHierarchy)
                _coroutine = StartCoroutine(CFade(1f));
        }
        // Presence is recorded even when input was disabled, so a later unlock can still fade the
        // hint in.
        _playerInside = true;
    }

    private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
    {
        if (_coroutine != null)
            StopCoroutine(_coroutine);
        if (gameObject.activeInHierarchy)
            _coroutine = StartCoroutine(CFade(0f));
        _playerInside = false;
    }

    private void OnHoldProgressing(PlayerTrigger trigger, float progress)
    {
        _holdProgressImage.fillAmount = progress;
        // The border is hidden at zero progress and shown for any positive value.
        _fillBorder.SetActive(progress > 0);
    }

    private void OnControlsLockedChanged(bool newState)
    {
        if (newState)
        {
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            if (gameObject.activeInHierarchy)
                _coroutine = StartCoroutine(CFade(0f));
        }
        else if (_playerInside)
        {
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            if (gameObject.activeInHierarchy)
                _coroutine = StartCoroutine(CFade(1f));
        }
    }

    private void Awake()
    {
        _playerTrigger.OnPlayerEnter += OnPlayerEnter;
        _playerTrigger.OnPlayerExit += OnPlayerExit;
        _playerTrigger.OnHoldProgressing += OnHoldProgressing;
        // The hint starts fully hidden until the player enters.
        _canvasGroup.alpha = 0f;
    }

    private void OnEnable()
    {
        Singleton<PlayerInputFacade>.Instance.OnControlsLockedChange += OnControlsLockedChanged;
    }

    private void OnDisable()
    {
        Singleton<PlayerInputFacade>.Instance.OnControlsLockedChange -= OnControlsLockedChanged;
    }

    private void OnDestroy()
    {
        _playerTrigger.OnPlayerEnter -= OnPlayerEnter;
        _playerTrigger.OnPlayerExit -= OnPlayerExit;
        _playerTrigger.OnHoldProgressing -= OnHoldProgressing;
    }
}
