/*
 * Runs a set of Cogwheels as one machine with three states whose enum values are the speed
 * multipliers 1, 0 and -1. Input from a TriggerReceiver toggles the state. It either persists the
 * change to a global int flag or toggles back after a set duration. Speed changes ramp in a
 * coroutine. While any ramp or temporary toggle runs, a counter keeps the receiver from accepting
 * triggers. Each physics step, crush damagers are switched on only when the group is in one of
 * their target states and their cogwheel's angle lies in one of their active ranges.
 */
using System;
using System.Collections;
using UnityEngine;

public class CogwheelGroup : MonoBehaviour
{
    /// <summary>
    /// The values are cast straight to float as multipliers and to int for the saved flag.
    /// </summary>
    [Serializable]
    public enum ECogsState
    {
        Normal = 1,
        Stopped = 0,
        Reverse = -1
    }

    [Serializable]
    public class CrushDamagers
    {
        public GameObject Damager;
        public Cogwheel LinkedCogwheel;
        public ECogsState[] TargetStates;
        public Vector2[] AngleRangesActive;
        
        [Header("Setup")]
        [SerializeField] int _teethCount;
        [SerializeField] float _firstAngleMiddle;
        [SerializeField] float _angleRadius;

        /// <summary>
        /// Builds one range per tooth, evenly spaced. For example, 4 teeth, middle 10 and radius 15
        /// give (355, 25), (85, 115), (175, 205) and (265, 295). The first range wraps past 0, so x
        /// &gt; y, which FixedUpdate handles. Zero teeth give an empty array.
        /// </summary>
        public void Setup()
        {
            AngleRangesActive = new Vector2[_teethCount];
            for (int i = 0; i < _teethCount; i++)
            {
                AngleRangesActive[i].x = Mathf.Repeat(_firstAngleMiddle - _angleRadius + i * (360f / _teethCount), 360f);
                AngleRangesActive[i].y = Mathf.Repeat(_firstAngleMiddle + _angleRadius + i * (360f / _teethCount), 360f);
            }
        }
    }
    
    public CrushDamagers[] Damagers => _crushDamagers;

    [SerializeField] Cogwheel[] _cogwheels;
    [SerializeField] CrushDamagers[] _crushDamagers;

    [Header("Triggers")]
    [SerializeField] TriggerReceiver _triggerReceiver;
    [SerializeField] ECogsState _defaultState = ECogsState.Normal;
    [SerializeField] float _speedChangeSpeed = 1f;
    [SerializeField] float _temporaryTriggerDuration = -1f; // negative or zero to use switching behaviour
    [SerializeField] ETriggerBehaviour _triggerBehaviour;
    [SerializeField] [Space] string _triggerSoundId = "Cogwheel_Trigger";
    [SerializeField] string _globalFlagUsed;

    [Serializable]
    public enum ETriggerBehaviour
    {
        PauseResume,
        Reverse,
    }
    
    private ECogsState _currentState;
    private float _currentSpeedMultiplier;

    private Coroutine _speedChangeCoroutine;
    private Coroutine _temporaryTriggerCoroutine;

    /// <summary>
    /// Number of running ramps and temporary toggles. The receiver accepts triggers again only when
    /// it drops to zero or below.
    /// </summary>
    private int _triggerInputDisablerCount = 0;
    
    /// <summary>
    /// A stopped coroutine never reaches its own decrement, so the decrement is done here before
    /// the new ramp increments again.
    /// </summary>
    public void SetSpeedMultiplierSmooth(float speedMultiplier)
    {
        if (_speedChangeCoroutine != null)
        {
            TriggerDisablingDecrement();
            Debug.Log("speed smoother aborted - decrementing input disabler count to " + _triggerInputDisablerCount);
            StopCoroutine(_speedChangeCoroutine);
        }
        _speedChangeCoroutine = StartCoroutine(CSpeedMultiplierLerp(speedMultiplier));
    }

    /// <summary>
    /// Applies the multiplier at once, with no ramp, to this group and every cogwheel in it.
    /// </summary>
    public void SetSpeedMultiplier(float speedMultiplier)
    {
        _currentSpeedMultiplier = speedMultiplier;
        for (int i = 0; i < _cogwheels.Length; i++)
        {
            _cogwheels[i].SpeedMultiplier = speedMultiplier;
        }
    }

    IEnumerator CTemporaryTrigger()
    {
        TriggerDisablingIncrement();
        
        // Toggles without saving, then toggles back after the duration, so the state returns to
        // where it started. Neither toggle writes the flag.
        DoTriggerAction(false);
        yield return new WaitForSeconds(_temporaryTriggerDuration);
        DoTriggerAction(false);
        
        TriggerDisablingDecrement();
        
        _temporaryTriggerCoroutine = null;
    }

    /// <summary>
    /// Moves by _speedChangeSpeed per second. Going from 1 to 0 at speed 1 takes about one second,
    /// or 50 steps of 0.02 s. The final set snaps to the exact target once Approximately holds.
    /// </summary>
    IEnumerator CSpeedMultiplierLerp(float target)
    {
        TriggerDisablingIncrement();

        while (!Mathf.Approximately(_currentSpeedMultiplier, target))
        {
            yield return new WaitForFixedUpdate();
            var speedMultiplier = Mathf.MoveTowards(_currentSpeedMultiplier, target, _speedChangeSpeed * Time.fixedDeltaTime);
            SetSpeedMultiplier(speedMultiplier);
        }

        yield return new WaitForFixedUpdate();
        SetSpeedMultiplier(target);
        _speedChangeCoroutine = null;
        
        TriggerDisablingDecrement();
    }

    /// <summary>
    /// The saved flag wins over the default. The speed is applied instantly on enable, without a
    /// ramp.
    /// </summary>
    void Init()
    {
        var savedState = GetSavedState();
        _currentState = savedState.HasValue ? (ECogsState) savedState.Value : _defaultState;
        SetSpeedMultiplier((float)_currentState);
    }

    int? GetSavedState()
    {
        if (string.IsNullOrEmpty(_globalFlagUsed))
        {
            return null;
        }
        else
        {
            return SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<int>(_globalFlagUsed);
        }
    }

    void SetSavedState(int state)
    {
        if (!string.IsNullOrEmpty(_globalFlagUsed))
        {
            SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag(_globalFlagUsed, state);
        }
    }
    
    /// <summary>
    /// PauseResume maps Stopped to Normal and any other state to Stopped. Reverse maps Normal to
    /// Reverse and any other state, including Stopped, to Normal. The sound plays on every toggle.
    /// </summary>
    void DoTriggerAction(bool useSave = true)
    {
        if (_triggerBehaviour == ETriggerBehaviour.PauseResume)
        {
            _currentState = _currentState != ECogsState.Stopped ? ECogsState.Stopped : ECogsState.Normal;
            SetSpeedMultiplierSmooth((float)_currentState);
            if (useSave) SetSavedState((int)_currentState);
        }
        else
        {
            _currentState = _currentState == ECogsState.Normal ? ECogsState.Reverse : ECogsState.Normal;
            SetSpeedMultiplierSmooth((float)_currentState);
            if (useSave) SetSavedState((int)_currentState);
        }

        AudioController.Play(_triggerSoundId, transform.position);
    }

    /// <summary>
    /// Every increment blocks input, even if input is already blocked.
    /// </summary>
    void TriggerDisablingIncrement()
    {
        _triggerInputDisablerCount++;
        _triggerReceiver.SetAcceptingTriggers(false);
        
        Debug.Log("incr: " + _triggerInputDisablerCount);
    }

    void TriggerDisablingDecrement()
    {
        _triggerInputDisablerCount--;
        _triggerReceiver.SetAcceptingTriggers(_triggerInputDisablerCount <= 0);

        Debug.Log("decr: " + _triggerInputDisablerCount);
    }

    /// <summary>
    /// With a positive duration, input during a running temporary toggle is ignored. The receiver
    /// is blocked then anyway.
    /// </summary>
    void OnTriggerInput()
    {
        if (_temporaryTriggerDuration <= 0)
        {
            DoTriggerAction(true);
        }
        else
        {
            if (_temporaryTriggerCoroutine == null)
            {
                _temporaryTriggerCoroutine = StartCoroutine(CTemporaryTrigger());
            }
        }
    }

    private void Awake()
    {
        _triggerReceiver.OnReceivedTriggerSimple += OnTriggerInput;
    }

    void OnEnable()
    {
        Init();
    }
    
    /// <summary>
    /// Stopping the coroutines skips their decrements, so the counter is reset and input is
    /// re-enabled. An interrupted ramp snaps to the current state. An interrupted temporary toggle
    /// leaves the state flipped until Init runs again on enable.
    /// </summary>
    void OnDisable()
    {
        if (_speedChangeCoroutine != null)
        {
            StopCoroutine(_speedChangeCoroutine);
            _speedChangeCoroutine = null;
            SetSpeedMultiplier((float)_currentState);
        }

        if (_temporaryTriggerCoroutine != null)
        {
            StopCoroutine(_temporaryTriggerCoroutine);
            _temporaryTriggerCoroutine = null;
        }

        _triggerInputDisablerCount = 0;
        _triggerReceiver.SetAcceptingTriggers(true);
    }

    /// <summary>
    /// A damager is active when the current state matches any of its target states and the angle
    /// falls in any of its ranges. SetActive is called only when that result changes.
    /// </summary>
    private void FixedUpdate()
    {
        foreach (var damager in _crushDamagers)
        {
            var isDamagerActive = damager.Damager.activeSelf;
            var cogwheelAngle = damager.LinkedCogwheel.AngleClamped;
            var rangeCond = false;

            for (int target = 0; target < damager.TargetStates.Length; target++)
            {
                var targetCogStates = damager.TargetStates[target];
                
                if (_currentState == targetCogStates)
                {
                    for (int i = 0; i < damager.AngleRangesActive.Length; i++)
                    {
                        var angleRange = damager.AngleRangesActive[i];

                        // A normal range needs the angle between its ends. A wrapped range such as
                        // (355, 25) matches either side of zero, so an angle of 3 passes through
                        // the second test.
                        if (angleRange.x < angleRange.y)
                        {
                            if (angleRange.x <= cogwheelAngle && cogwheelAngle <= angleRange.y)
                            {
                                rangeCond = true;
                                break;
                            }    
                        }
                        else
                        {
                            if (angleRange.x <= cogwheelAngle || cogwheelAngle <= angleRange.y)
                            {
                                rangeCond = true;
                                break;
                            }
                        }
                    }
                }
            }
            
            if(rangeCond != isDamagerActive)
            {
                damager.Damager.SetActive(rangeCond);
            }
        }
    }
}
