/*
 * Plays a sprite sequence on a UI Image, advancing frames from Update by elapsed time. OnEnable
 * shows the first sprite and re-enables the image, so re-enabling the component restarts playback.
 * At the end of the sequence, it loops back to frame 0 or runs the end actions chosen by the
 * flags.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpritesheetControllerImage : MonoBehaviour
{
    [SerializeField] private Image _customTargetRenderer = null;
    [SerializeField] private Sprite[] _spriteArray = null;
    [SerializeField] private float _interval = 0.09f;
    [SerializeField] private bool _loop = false;
    [SerializeField] private bool _autodestroy = false;
    [SerializeField] private bool _disableGameObjectOnEnd = false;
    [SerializeField] private bool _disableRendererOnEnd = false;
    [SerializeField] private bool _unscaledTime = false;

    private Image _spriteRenderer = null;
    private int _frame = 0;
    private float _transitionTimestamp = 0;

    private Coroutine _playCoroutine = null;

    private IEnumerator CPlayAnimation()
    {
        do
        {
            _frame = 0;
            while(_frame < _spriteArray.Length)
            {
                _spriteRenderer.sprite = _spriteArray[_frame];
                if(_unscaledTime)
                    yield return new WaitForSecondsRealtime(_interval);
                else
                    yield return new WaitForSeconds(_interval);
                _frame++;
            }
        } while(_loop);
        
        if(_disableRendererOnEnd)
            _spriteRenderer.enabled = false;

        if(_autodestroy)
            Destroy(gameObject);
    }

    private void Awake()
    {
        // Falls back to the Image on this object when no target is assigned.
        _spriteRenderer = (_customTargetRenderer == null) ? GetComponent<Image>() : _customTargetRenderer;
    }

    private void OnEnable()
    {
        _frame = 0;
        _transitionTimestamp = _unscaledTime ? Time.unscaledTime : Time.time;
        _spriteRenderer.enabled = true;

        // The array needs at least one sprite; an empty one throws here.
        _spriteRenderer.sprite = _spriteArray[0];
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
        float time = _unscaledTime ? Time.unscaledTime : Time.time;

        // The timestamp is set to the current time rather than advanced by the interval, so each
        // frame lasts at least one interval rounded up to whole frames. For example, 0.09 s at 60
        // fps advances after 6 frames, about 0.1 s.
        if(time > _transitionTimestamp + _interval)
        {
            _frame += 1;

            _transitionTimestamp = time;

            if(_frame >= _spriteArray.Length)
            {
                if(_loop)
                {
                    _frame = 0;
                    _spriteRenderer.sprite = _spriteArray[_frame];
                    return;
                }

                // Without looping or an end flag that stops updates, _frame keeps growing past the
                // end, and these checks repeat every interval.
                if(_disableRendererOnEnd)
                    _spriteRenderer.enabled = false;

                if(_autodestroy)
                {
                    Destroy(gameObject);
                    return;
                }

                if(_disableGameObjectOnEnd)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }
            else
                _spriteRenderer.sprite = _spriteArray[_frame];
        }
    }
}
