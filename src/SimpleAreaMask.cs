/*
 * Cross-fades two sets of sprite and sprite-shape renderers as a player enters or leaves the
 * required PlayerTrigger. The regular set fades in on entry and out on exit, and the inversed set
 * shows the complementary alpha. Start begins hidden, and each trigger event restarts the CFade
 * coroutine. The shared _alpha field carries the fade position across restarts, so an interrupted
 * fade continues from its current value.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(PlayerTrigger))]
public class SimpleAreaMask : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] _renderers = default;
    [SerializeField] private UnityEngine.U2D.SpriteShapeRenderer[] _shapes = default;

    [SerializeField] private SpriteRenderer[] _renderersInversed = default;
    [SerializeField] private UnityEngine.U2D.SpriteShapeRenderer[] _shapesInversed = default;

    [Space] [SerializeField] private float _fadeInSpeed = 2;
    [SerializeField] private float _fadeOutSpeed = 2;

    private PlayerTrigger _trigger = null;

    private float _alpha = 0;
    private Coroutine _fadeCouroutine = null;
    
    private IEnumerator CFade(bool visibile)
    {
        float targetAlpha = visibile ? 1 : 0;
        // Speeds are in alpha units per second, so 2 means a full fade takes 0.5 s. Unscaled time
        // keeps the fade running when the time scale is 0 or reduced.
        float maxDelta = visibile ? _fadeInSpeed : _fadeOutSpeed;
        
        // Both sets stay enabled during the fade so the cross-fade shows; the end of the coroutine
        // disables whichever set became fully transparent.
        SetEnabledInversedSprites(true);
        SetEnabledRegularSprites(true);

        while(false == Mathf.Approximately(_alpha, targetAlpha))
        {
            _alpha = Mathf.MoveTowards(_alpha, targetAlpha, maxDelta * Time.unscaledDeltaTime);
            SetAlphaToAllSprites(_alpha);

            yield return null;
        }

        _alpha = targetAlpha;
        SetAlphaToAllSprites(_alpha);
        SetEnabledRegularSprites(visibile);
        SetEnabledInversedSprites(false == visibile);

        _fadeCouroutine = null;
    }

    /// <summary>
    /// Regular renderers get the current _alpha and inversed ones 1 minus it, e.g. 0.25 and 0.75;
    /// only the alpha channel changes, and RGB is kept.
    /// </summary>
    private void SetAlphaToAllSprites(float newAlpha)
    {
        Color col;
        for (int i = 0; i < _renderers.Length; i++)
        {
            col = _renderers[i].color;
            col.a = _alpha;
            _renderers[i].color = col;
        }
        for (int i = 0; i < _shapes.Length; i++)
        {
            col = _shapes[i].color;
            col.a = _alpha;
            _shapes[i].color = col;
        }
        for (int i = 0; i < _renderersInversed.Length; i++)
        {
            col = _renderersInversed[i].color;
            col.a = 1 - _alpha;
            _renderersInversed[i].color = col;
        }
        for (int i = 0; i < _shapesInversed.Length; i++)
        {
            col = _shapesInversed[i].color;
            col.a = 1 - _alpha;
            _shapesInversed[i].color = col;
        }
    }

    private void SetEnabledRegularSprites(bool enabled)
    {
        for (int i = 0; i < _renderers.Length; i++)
            _renderers[i].enabled = enabled;
        for (int i = 0; i < _shapes.Length; i++)
            _shapes[i].enabled = enabled;
    }
    
    private void SetEnabledInversedSprites(bool enabled)
    {
        for (int i = 0; i < _renderersInversed.Length; i++)
            _renderersInversed[i].enabled = enabled;
        for (int i = 0; i < _shapesInversed.Length; i++)
            _shapesInversed[i].enabled = enabled;
    }

    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        // Stopping the running fade keeps two coroutines from pushing _alpha in opposite
        // directions.
        if (_fadeCouroutine != null)
            StopCoroutine(_fadeCouroutine);
        _fadeCouroutine = StartCoroutine(CFade(true));
    }

    private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
    {
        if (_fadeCouroutine != null)
            StopCoroutine(_fadeCouroutine);
        // StartCoroutine cannot run on an inactive object, so an exit while inactive only stops
        // the fade and leaves the current alpha.
        if (gameObject.activeInHierarchy)
            _fadeCouroutine = StartCoroutine(CFade(false));
    }

    private void Awake()
    {
        _trigger = GetComponent<PlayerTrigger>();
        _trigger.OnPlayerEnter += OnPlayerEnter;
        _trigger.OnPlayerExit += OnPlayerExit;
    }

    private void OnDestroy()
    {
        // Unity's null check also treats a destroyed trigger as null, so it is skipped here.
        if (_trigger != null)
        {
            _trigger.OnPlayerEnter -= OnPlayerEnter;
            _trigger.OnPlayerExit -= OnPlayerExit;
        }
    }

    private void Start()
    {
        _alpha = 0;
        SetAlphaToAllSprites(_alpha);
        SetEnabledRegularSprites(false);
        SetEnabledInversedSprites(true);
    }
}
