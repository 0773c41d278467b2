using System;
using UnityEngine;

/// <summary>
/// Frame-by-frame SpriteRenderer animation stepped in Update, showing each sprite for at least
/// _interval seconds; the twin of SpritesheetControllerImage. Enabling the component restarts it
/// from the first sprite. OnLoopComplete is raised each time the last sprite has had its time: on
/// every wrap of a looping sheet, and once at the end of a one-shot sheet.
/// </summary>
public class SpritesheetController : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _customTargetRenderer = null;
    [SerializeField] private Sprite[] _spriteArray = null;
    [SerializeField] private float _interval = 0.09f;
    [SerializeField] private bool _loop = false;
    [SerializeField] private bool _autodestroy = false;
    [SerializeField] private bool _disableGameObjectOnEnd = false;
    [SerializeField] private bool _disableRendererOnEnd = false;
    [SerializeField] private bool _unscaledTime = false;

    private SpriteRenderer _spriteRenderer = null;
    private int _frame = 0;
    private float _transitionTimestamp = 0;
    private bool _ended = false;

    public event Action<SpritesheetController> OnLoopComplete;

    /// <summary>
    /// Seconds each sprite is shown; Interval * FrameCount is the length of one pass.
    /// </summary>
    public float Interval => _interval;

    public int FrameCount => _spriteArray != null ? _spriteArray.Length : 0;

    private void Awake()
    {
        // Falls back to a SpriteRenderer on this object when no target is assigned.
        _spriteRenderer = (_customTargetRenderer == null) ? GetComponent<SpriteRenderer>() : _customTargetRenderer;
    }

    private void OnEnable()
    {
        _frame = 0;
        _ended = false;
        _transitionTimestamp = _unscaledTime ? Time.unscaledTime : Time.time;
        // Re-shows the renderer in case _disableRendererOnEnd hid it on a previous run.
        _spriteRenderer.enabled = true;

        if (FrameCount > 0)
        {
            _spriteRenderer.sprite = _spriteArray[0];
        }
    }

    private void Update()
    {
        if (_ended || FrameCount == 0)
        {
            return;
        }

        float time = _unscaledTime ? Time.unscaledTime : Time.time;

        // Advances at most one frame per Update and resets the timestamp to now, as the Image
        // twin does, so low frame rates slow playback.
        if (time <= _transitionTimestamp + _interval)
        {
            return;
        }

        _frame += 1;
        _transitionTimestamp = time;

        if (_frame < _spriteArray.Length)
        {
            _spriteRenderer.sprite = _spriteArray[_frame];
            return;
        }

        if (_loop)
        {
            _frame = 0;
            _spriteRenderer.sprite = _spriteArray[_frame];
            OnLoopComplete?.Invoke(this);
            return;
        }

        // A one-shot sheet ends here: the last sprite stays unless an end option says otherwise.
        // The end options come before the event, so a handler that starts another sheet on the
        // same renderer is not undone by them.
        _ended = true;

        if (_disableRendererOnEnd)
        {
            _spriteRenderer.enabled = false;
        }

        if (_autodestroy)
        {
            Destroy(gameObject);
        }
        else if (_disableGameObjectOnEnd)
        {
            gameObject.SetActive(false);
        }

        OnLoopComplete?.Invoke(this);
    }
}
