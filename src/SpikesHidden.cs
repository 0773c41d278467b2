/*
 * Spikes that slide out of hiding and back, driven by units standing in a trigger area or by a
 * simple trigger signal. Every change goes through CWait, which waits a delay and then replaces
 * the running move coroutine with a deploy or hide animation. _waitCoroutine marks a pending
 * change and _deployed the target state. After each animation, CheckActivity compares the unit
 * count with that state. So spikes raised by a signal with no units present hide again after
 * _hideDelay, and units arriving during a hide raise them again.
 */
using System.Collections;
using UnityEngine;

public class SpikesHidden : MonoBehaviour
{
    [SerializeField] private UnitTrigger _triggerUnit = null;
    [SerializeField] private TriggerReceiver _triggerReceiver = null;
    [SerializeField] private GameObject _damager = null;
    [SerializeField] private Transform _positionHidden = null;
    [SerializeField] private Transform _positionDeployed = null;
    [SerializeField] private SpriteRenderer _spikeSprite = null;
    [SerializeField] private GameObject _aiBlocker = null;
    [SerializeField] private bool _toggleAiBlocker = false;

    [Space()]
    [SerializeField] private float _deployDelay = 0.0f;
    [SerializeField] private float _deployDuration = 0.0f;
    [SerializeField] private float _hideDelay = 0.0f;
    [SerializeField] private float _hideDuration = 0.0f;

    /// <summary>
    /// This holds a pending delayed change, and only one exists at a time.
    /// </summary>
    private Coroutine _waitCoroutine = null;
    private Coroutine _moveCoroutine = null;
    /// <summary>
    /// It is set as soon as a deploy is scheduled and cleared only when the hide animation starts,
    /// so it tracks the target state, not the sprite's position.
    /// </summary>
    private bool _deployed = false;

    private void Deploy()
    {
        // Cancelling a pending wait lets a new deploy override a hide that was already scheduled.
        if (_waitCoroutine != null)
            StopCoroutine(_waitCoroutine);

        _deployed = true;
        _waitCoroutine = StartCoroutine(CWait(_deployDelay, CDeploy()));
    }

    private void CheckActivity()
    {
        // Without a unit trigger the count is always 0, so only the signal path through Deploy can
        // raise the spikes.
        int units = _triggerUnit != null ? _triggerUnit.TrackingUnitsCount : 0;
        if (units == 0 && _deployed == true)
        {
            // A hide that is already scheduled is not restarted, so its delay counts from the
            // moment the area first emptied.
            if (_waitCoroutine != null)
                return;
            _waitCoroutine = StartCoroutine(CWait(_hideDelay, CHide()));
        }
#pragma warning disable 0642
        if (units > 0 && _deployed == false)
            Deploy();
#pragma warning restore 0642
    }

    private IEnumerator CWait(float time, IEnumerator routineOnComplete)
    {
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
        }
        else
        {
            // A zero wait still yields once, so the handle that StartCoroutine returns is stored
            // before it is cleared below.
            yield return null;
        }
        _waitCoroutine = null;

        // The move coroutine is replaced, so a deploy can interrupt a hide halfway; each animation
        // starts from the sprite's current position.
        if (_moveCoroutine != null)
            StopCoroutine(_moveCoroutine);
        _moveCoroutine = StartCoroutine(routineOnComplete);
    }

    private IEnumerator CDeploy()
    {
        // Damage and the AI blocker turn on at the start of the slide out, while CHide turns them
        // off at once.
        _damager.gameObject.SetActive(true);
        if (_toggleAiBlocker)
        {
            _aiBlocker.SetActive(true);
        }
        float timeStart = Time.time;
        float timeEnd = timeStart + _deployDuration;
        Vector2 startPos = _spikeSprite.transform.localPosition;
        Vector2 endPos = _positionDeployed.localPosition;
        // 1 is interact, which is what we want
        _spikeSprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        while (Time.time < timeEnd)
        {
            // For example, with _deployDuration 0.5 started at 2.0, at 2.25 alpha is 0.5 and the
            // sprite is halfway.
            float alpha = Mathf.InverseLerp(timeStart, timeEnd, Time.time);
            _spikeSprite.transform.localPosition = Vector2.Lerp(startPos, endPos, alpha);
            yield return null;
        }
        // Snapping to the end covers the last partial frame, and a zero duration skips the loop
        // entirely.
        _spikeSprite.transform.localPosition = endPos;
        // Once fully out, the sprite is no longer clipped by the mask; the hide animation leaves
        // the clipping on.
        _spikeSprite.maskInteraction = SpriteMaskInteraction.None;
        // This schedules a hide if the units left during the slide.
        CheckActivity();
    }

    private IEnumerator CHide()
    {
        _deployed = false;
        _damager.gameObject.SetActive(false);
        if (_toggleAiBlocker)
        {
            _aiBlocker.SetActive(false);
        }
        float timeStart = Time.time;
        float timeEnd = timeStart + _hideDuration;
        Vector2 startPos = _spikeSprite.transform.localPosition;
        Vector2 endPos = _positionHidden.localPosition;
        // 1 is interact, which is what we want
        _spikeSprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        while (Time.time < timeEnd)
        {
            float alpha = Mathf.InverseLerp(timeStart, timeEnd, Time.time);
            _spikeSprite.transform.localPosition = Vector2.Lerp(startPos, endPos, alpha);
            yield return null;
        }
        _spikeSprite.transform.localPosition = endPos;
        // This redeploys if units entered during the hide.
        CheckActivity();
    }

    private void OnUnitEnter(UnitTrigger trigger, UnitController unitController)
    {
        CheckActivity();
    }

    private void OnUnitExit(UnitTrigger trigger, UnitController unitController)
    {
        CheckActivity();
    }

    private void OnTriggerSimple()
    {
        Deploy();
    }

    private void OnEnable()
    {
        if (_triggerUnit != null)
        {
            _triggerUnit.OnUnitEnter += OnUnitEnter;
            _triggerUnit.OnUnitExit += OnUnitExit;
        }

        if (_triggerReceiver != null)
        {
            _triggerReceiver.OnReceivedTriggerSimple += OnTriggerSimple;
        }
    }

    private void OnDisable()
    {
        if (_triggerUnit != null)
        {
            _triggerUnit.OnUnitEnter -= OnUnitEnter;
            _triggerUnit.OnUnitExit -= OnUnitExit;
        }
        if (_triggerReceiver != null)
        {
            _triggerReceiver.OnReceivedTriggerSimple -= OnTriggerSimple;
        }
    }
}
