/*
 * Runs a lever that a player can use or that can be hit, and plays either a success or a fail
 * animation. UseThis picks the outcome from a save flag, the receiver list and the chosen
 * availability check, then starts CPullingLever. That coroutine animates the lever along a curve,
 * triggers every receiver once partway through a success, and sets the save flag when a success
 * ends. A fail may also fade in, pulse and fade out a text. The air variant moves the lever
 * vertically instead of rotating it and uses its own curves and timings.
 */
using System.Collections;
using UnityEngine;
using SaveSystem;

public class LeverSimple : MonoBehaviour
{
    /// <summary>
    /// How UseThis checks receivers before a pull: not at all, at least one accepting triggers, or
    /// every one accepting.
    /// </summary>
    public enum EReceiverCheckType
    {
        NoCheck,
        AnyAvailable,
        AllAvailable
    }

    /// <summary>
    /// Name of a global save flag. Once it holds true, every later pull fails.
    /// </summary>
    [SerializeField, GlobalFlag]
    private string _useFlag;

    [SerializeField]
    private TriggerReceiver[] _triggerReceivers;

    [SerializeField]
    private EReceiverCheckType _checkReceiversAvailable;

    [SerializeField]
    private PlayerTrigger _playerTrigger;

    [SerializeField]
    private Transform _leverTransform;

    [SerializeField]
    private DamageReceiver _damageReceiver;

    [SerializeField]
    private bool _flipped;

    [Header("success setup")]
    [SerializeField]
    private AnimationCurve _leverPullingAnimation;

    /// <summary>
    /// The pull's normalised time at which receivers are triggered. E.g. 0.6 with a 1 second
    /// duration triggers them about 0.6 seconds in.
    /// </summary>
    [SerializeField]
    private float _activationTimestamp;

    [SerializeField]
    private float _pullAnimationDuration;

    [Header("fail setup")]
    [SerializeField]
    private AnimationCurve _leverFailAnimation;

    [SerializeField]
    private float _failAnimationDuration;

    [SerializeField]
    private TextMesh _useFailedText;

    [Header("air setup success")]
    [SerializeField]
    private bool _isAirType;

    [SerializeField]
    private AnimationCurve _leverPullingAnimationAir;

    [SerializeField]
    private float _activationTimestampAir;

    [SerializeField]
    private float _activationDurationAir;

    [Header("air setup fail")]
    [SerializeField]
    private AnimationCurve _leverFailAnimationAir;

    [SerializeField]
    private float _failAnimationDurationAir;

    [Header("Sounds")]
    [SerializeField]
    private string _soundSuccess;

    [SerializeField]
    private string _soundFail;

    /// <summary>
    /// Non-null while a pull animation runs. UseThis ignores use until CPullingLever clears it at
    /// its end.
    /// </summary>
    private Coroutine _activityCoroutine;
    private Coroutine _failTextShowCoroutine;

    private void UseThis()
    {
        if (_activityCoroutine != null)
        {
            return;
        }

        var alreadyPulled = false;
        // A flag with no stored value counts as not pulled.
        if (!string.IsNullOrEmpty(_useFlag))
        {
            alreadyPulled = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_useFlag) ?? false;
        }

        // With no receivers, or with a lever already pulled in this save, the fail animation and
        // the fail text are played.
        if (_triggerReceivers.Length == 0 || alreadyPulled)
        {
            _activityCoroutine = StartCoroutine(CPullingLever(false));

            if (_useFailedText != null)
            {
                // Stopping the running text coroutine first makes the text effect start again from
                // the beginning.
                if (_failTextShowCoroutine != null)
                    StopCoroutine(_failTextShowCoroutine);
                _failTextShowCoroutine = StartCoroutine(CShowTextFail());
            }

            return;
        }

        // availability check
        if (_checkReceiversAvailable == EReceiverCheckType.NoCheck)
        {
            _activityCoroutine = StartCoroutine(CPullingLever(true));
        }
        else if (_checkReceiversAvailable == EReceiverCheckType.AnyAvailable)
        {
            // Succeeds on the first receiver that accepts triggers. If none accepts, the code
            // falls through to a fail.
            for (int i = 0; i < _triggerReceivers.Length; i++)
            {
                if (_triggerReceivers[i].IsAcceptingTriggers)
                {
                    _activityCoroutine = StartCoroutine(CPullingLever(true));
                    return;
                }
            }

            _activityCoroutine = StartCoroutine(CPullingLever(false));
            if (_useFailedText != null)
            {
                if (_failTextShowCoroutine != null)
                    StopCoroutine(_failTextShowCoroutine);
                _failTextShowCoroutine = StartCoroutine(CShowTextFail());
            }
        }
        else
        {
            // Fails on the first receiver that does not accept triggers, so success needs every
            // receiver to accept.
            for (int i = 0; i < _triggerReceivers.Length; i++)
            {
                if (!_triggerReceivers[i].IsAcceptingTriggers)
                {
                    _activityCoroutine = StartCoroutine(CPullingLever(false));

                    if (_useFailedText != null)
                    {
                        if (_failTextShowCoroutine != null)
                            StopCoroutine(_failTextShowCoroutine);
                        _failTextShowCoroutine = StartCoroutine(CShowTextFail());
                    }

                    return;
                }
            }

            _activityCoroutine = StartCoroutine(CPullingLever(true));
        }
    }

    private IEnumerator CPullingLever(bool success)
    {
        var clip = success ? _soundSuccess : _soundFail;
        if (!string.IsNullOrEmpty(clip))
        {
            AudioController.Play(clip, transform);
        }

        var timeStart = Time.time;
        // Chooses one of four durations: success or fail, each for the normal or the air lever.
        var timeEnd = timeStart + (success ?
            (_isAirType ? _activationDurationAir : _pullAnimationDuration) :
            (_isAirType ? _failAnimationDurationAir : _failAnimationDuration)
        );

        var activated = false;
        var activationTimestamp = _isAirType ? _activationTimestampAir : _activationTimestamp;
        var curve = _isAirType ? (success ? _leverPullingAnimationAir : _leverFailAnimationAir) : (success ? _leverPullingAnimation : _leverFailAnimation);

        while (Time.time < timeEnd)
        {
            var timeNormalized = Mathf.InverseLerp(timeStart, timeEnd, Time.time);

            // Flipping mirrors the rotation angle. The air lever is never mirrored because its
            // value is a vertical offset.
            var value = curve.Evaluate(timeNormalized) * ((_flipped && !_isAirType) ? -1.0f : 1.0f);
            if (!_isAirType)
            {
                _leverTransform.localRotation = Quaternion.Euler(0, 0, value);
            }
            else
            {
                _leverTransform.localPosition = Vector3.up * value;
            }

            // The activated flag makes each receiver trigger once per pull, on the first frame
            // past the activation point.
            if (success && !activated && timeNormalized > activationTimestamp)
            {
                activated = true;
                for (int i = 0; i < _triggerReceivers.Length; i++)
                {
                    _triggerReceivers[i].TriggerSimple();
                }
            }

            yield return null;
        }

        // The flag is set only after a completed success pull, so a failed pull can be retried.
        if (success && !string.IsNullOrEmpty(_useFlag))
        {
            SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag(_useFlag, true);
        }

        // Clearing the handle lets UseThis start the next pull.
        _activityCoroutine = null;
    }

    /// <summary>
    /// Alpha goes through three phases at 20 radians per second. Cosine from pi to 2pi fades in
    /// from 0 to 1 in about 0.16 s. Two full cycles then swing between 0.5 and 1 over about 0.63 s.
    /// Cosine from 2pi to 3pi fades out to 0 in about 0.16 s.
    /// </summary>
    private IEnumerator CShowTextFail()
    {
        _useFailedText.gameObject.SetActive(true);

        for (float f = Mathf.PI; f < Mathf.PI * 2.0f; f += (Time.deltaTime * 20.0f))
        {
            _useFailedText.color = new Color(1, 1, 1, (Mathf.Cos(f) + 1.0f) * 0.5f);
            yield return null;
        }

        for (float f = 0.0f; f < (Mathf.PI * 4.0f); f += (Time.deltaTime * 20.0f))
        {
            _useFailedText.color = new Color(1, 1, 1, 0.75f + Mathf.Cos(f)*0.25f);
            yield return null;
        }

        for (float f = Mathf.PI * 2.0f; f < (Mathf.PI * 3.0f); f += (Time.deltaTime * 20.0f))
        {
            _useFailedText.color = new Color(1, 1, 1, (Mathf.Cos(f) + 1.0f) * 0.5f);
            yield return null;
        }
        _useFailedText.gameObject.SetActive(false);

        _failTextShowCoroutine = null;
    }

    /// <summary>
    /// Hides the lever object for one frame after enable, then shows it again.
    /// </summary>
    private IEnumerator CLateLeverEnable()
    {
        _leverTransform.gameObject.SetActive(false);
        yield return null;
        _leverTransform.gameObject.SetActive(true);
    }


    private void OnPlayerUse(PlayerTrigger trigger, PlayerController player)
    {
        UseThis();
    }

    private void OnDamageReceived(int damage, DamagingTrigger damagingTrigger)
    {
        // A normal lever reacts only to hits whose IsFlippedX differs from its own flip setting.
        // The air lever reacts to any hit.
        if (!_isAirType)
        {
            if (damagingTrigger.IsFlippedX != _flipped)
            {
                UseThis();
            }
        }
        else
        {
            UseThis();
        }
    }

    private void Awake()
    {
        _playerTrigger.OnPlayerUseAction += OnPlayerUse;
    }

    private void OnEnable()
    {
        StartCoroutine(CLateLeverEnable());

        if (!_isAirType)
        {
            // On enable the lever takes the pose at the start of the success curve, mirrored the
            // same way as in CPullingLever.
            _leverTransform.localRotation = Quaternion.Euler(0, 0, _leverPullingAnimation.Evaluate(0.0f) * (_flipped ? -1.0f : 1.0f));
        }
        else
        {
            _leverTransform.localPosition = Vector3.up * _leverPullingAnimationAir.Evaluate(0.0f);
        }

        // Damage is subscribed on each enable and unsubscribed on disable. The player use event is
        // subscribed once, in Awake.
        _damageReceiver.OnDamageReceived += OnDamageReceived;
    }

    private void OnDisable()
    {
        _damageReceiver.OnDamageReceived -= OnDamageReceived;
        // Clearing the handle lets UseThis start a new pull after the lever is enabled again.
        _activityCoroutine = null;
    }
}
