/*
 * Moves the object to a local position read from curves over progress from 0 to 1 across
 * _duration. X and Y are multiplied by their own factors. Z comes from its curve unscaled, and
 * only when _useZ is set; otherwise the current local Z is kept. OnEnable sets the window,
 * optionally at a random point, and applies the position right away; Update then advances, loops
 * or freezes it.
 */
using UnityEngine;

public class SimpleTranslatorCurve : MonoBehaviour
{
    [SerializeField] private float _duration = 1;
    [SerializeField] private bool _useUnscaledTime = default;
    [SerializeField] private AnimationCurve _curveX = AnimationCurve.Linear(0, 0, 1, 0);

    [SerializeField] private float _curveXMultiplier = 1;
    [SerializeField] private AnimationCurve _curveY = AnimationCurve.Linear(0, 0, 1, 0);

    [SerializeField] private float _curveYMultiplier = 1;
    [SerializeField] private AnimationCurve _curveZ = AnimationCurve.Linear(0, 0, 1, 0);

    [Space] [SerializeField] private bool _startAtRandom = default;
	[SerializeField] private bool _loop = default;
    [SerializeField] private bool _useZ = default;

    private float _startTime = 0;
    private float _endTime = 0;

    private void OnEnable()
    {
        _startTime = _useUnscaledTime ? Time.unscaledTime : Time.time;
        _endTime = _startTime + _duration;
		
        if(_startAtRandom)
        {
            // Subtracting a roll between 0 and _duration starts part-way through: a duration of 2
            // and a roll of 0.5 give progress 0.25 at enable.
            float random = Random.Range(0f, _duration);

            _startTime -= random;
            _endTime -= random;
        }
        
        float inverseLerpStart = Mathf.InverseLerp(_startTime, _endTime, _useUnscaledTime ? Time.unscaledTime : Time.time);
        float evaluatedPositionX = _curveX.Evaluate(inverseLerpStart) * _curveXMultiplier;
        float evaluatedPositionY = _curveY.Evaluate(inverseLerpStart) * _curveYMultiplier;
        float evaluatedPositionZ = _useZ ? _curveZ.Evaluate(inverseLerpStart) : 0;

        // The position is absolute in parent space, so an object placed elsewhere jumps to the
        // curve value on enable.
        transform.localPosition = new Vector3(evaluatedPositionX, evaluatedPositionY, _useZ ? evaluatedPositionZ : transform.localPosition.z);
    }

    private void Update()
    {
        float time = _useUnscaledTime ? Time.unscaledTime : Time.time;

        // Looping restarts from the current time and drops any overshoot; without looping, the
        // last position stays.
        if(time > _endTime)
        {
            if(_loop)
            {
                _startTime = time;
                _endTime = _startTime + _duration;
            }
            else
            {
                return;
            }
        }
        
        float inverseLerp = Mathf.InverseLerp(_startTime, _endTime, time);
        float evaluatedPositionX = _curveX.Evaluate(inverseLerp) * _curveXMultiplier;
        float evaluatedPositionY = _curveY.Evaluate(inverseLerp) * _curveYMultiplier;
        float evaluatedPositionZ = _useZ ? _curveZ.Evaluate(inverseLerp) : 0;
        
        transform.localPosition = new Vector3(evaluatedPositionX, evaluatedPositionY, _useZ ? evaluatedPositionZ : transform.localPosition.z);
    }
}
