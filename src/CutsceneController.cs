/*
 * Plays a cutscene through a PlayableDirector and raises OnCompleted, either when the director
 * stops or when the player holds the skip button long enough. OnEnable starts two coroutines. One
 * fades the skip prompt out along a curve in unscaled time. The other registers a hold with
 * InputButtonHoldController, fills the skip image as the hold progresses and shows the prompt
 * fully while any progress exists. OnDisable stops the hold loop and unregisters the hold.
 */
using MoonscarsUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class CutsceneController : Singleton<CutsceneController>
{
    [SerializeField]
    private PlayableDirector _director;

    #region Skip signs

    [Header("Skip UI")]
    [SerializeField]
    private Image _skipFillImage;
    [SerializeField]
    private CanvasGroup _skipCanvasGroup;
    [SerializeField]
    private AnimationCurve _skipFadeCurve;
    [SerializeField]
    private float _skipFadeDuration;
    [SerializeField]
    private float _skipHoldDuration;

    #endregion

    public event System.Action<CutsceneController> OnCompleted;

    /// <summary>
    /// Both coroutine handles are cleared when their coroutine ends, so null means nothing is
    /// running.
    /// </summary>
    private Coroutine _skipStartFadeCoroutine;
    private Coroutine _holdCoroutine;
    private InputButtonHoldController.HoldInfo _holdInfo;

    /// <summary>
    /// Unscaled time keeps the fade moving while Time.timeScale is 0, which CutsceneManager sets
    /// during cutscenes; normTime runs from 0 to 1 over _skipFadeDuration.
    /// </summary>
    private IEnumerator CSkipStartFade()
    {
        float timeStart = Time.unscaledTime;
        float timeEnd = timeStart + _skipFadeDuration;

        while (Time.unscaledTime < timeEnd)
        {
            float normTime = Mathf.InverseLerp(timeStart, timeEnd, Time.unscaledTime);

            _skipCanvasGroup.alpha = this._skipFadeCurve.Evaluate(normTime);

            yield return null;
        }

        // The prompt ends fully hidden whatever value the curve ends on.
        _skipCanvasGroup.alpha = 0;
        _skipStartFadeCoroutine = null;
    }

    /// <summary>
    /// Keeps looping while the hold is preparing or waiting; any progress above zero stops the fade
    /// and shows the prompt fully.
    /// </summary>
    private IEnumerator CHoldWait()
    {
        _holdInfo = Singleton<InputButtonHoldController>.Instance.RegisterHold(_skipHoldDuration);
        _holdInfo.PassthroughInputDisabled = true;

        while (_holdInfo.Status == InputButtonHoldController.HoldInfo.EStatus.Preparing ||
            _holdInfo.Status == InputButtonHoldController.HoldInfo.EStatus.Waiting)
        {
            _skipFillImage.fillAmount = _holdInfo.Progress;

            if (_holdInfo.Progress > 0)
            {
                if (_skipStartFadeCoroutine != null)
                {
                    StopCoroutine(_skipStartFadeCoroutine);
                    _skipStartFadeCoroutine = null;
                }

                _skipCanvasGroup.alpha = 1;
            }

            yield return null;
        }

        _holdCoroutine = null;

        var status = _holdInfo.Status;

        // A new hold is registered each time a round ends, whatever its status, before the
        // finished status is acted on.
        _holdCoroutine = StartCoroutine(CHoldWait());

        // A cancelled hold starts the prompt fading out again; a performed hold raises OnCompleted
        // as though the cutscene had ended.
        if (status == InputButtonHoldController.HoldInfo.EStatus.Cancelled)
        {
            _skipStartFadeCoroutine = StartCoroutine(CSkipStartFade());
        }
        else if (status == InputButtonHoldController.HoldInfo.EStatus.Performed)
        {
            OnCompleted?.Invoke(this);
        }
    }

    private void OnStopped(PlayableDirector director)
    {
        Debug.Log("Stopped");
        OnCompleted?.Invoke(this);
    }

    private void Awake()
    {
        RegisterSingleton(this);
        _director.stopped += OnStopped;
    }

    private void OnDestroy()
    {
        _director.stopped -= OnStopped;
        ResetInstance();
    }

    private void OnEnable()
    {
        _skipStartFadeCoroutine = StartCoroutine(CSkipStartFade());
        _holdCoroutine = StartCoroutine(CHoldWait());
    }

    /// <summary>
    /// The hold is only unregistered while its loop is still running; the handle is null between a
    /// round's end and the next StartCoroutine.
    /// </summary>
    private void OnDisable()
    {
        if (_holdCoroutine != null)
        {
            StopCoroutine(_holdCoroutine);
            _holdCoroutine = null;

            Singleton<InputButtonHoldController>.Instance.UnregisterHold(_holdInfo);
        }
    }
}
