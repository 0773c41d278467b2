/*
 * Drives local X and Y scale from two curves sampled on progress from 0 to 1 over _duration, each
 * multiplied by its own factor, with Z fixed at 1. OnEnable sets the time window and applies the
 * scale at once, so the first frame already matches the curve. Update then advances the scale,
 * restarts it when looping, or freezes it.
 */
using UnityEngine;

public class SimpleScalatorCurve : MonoBehaviour
{
    [SerializeField] private float _duration = 1;
    [SerializeField] private bool _useUnscaledTime = default;

    [Space]
    [SerializeField] private AnimationCurve _curveX = AnimationCurve.Linear(0, 0, 1, 0);
    [SerializeField] private float _curveXMultiplier = 1;
    [SerializeField] private AnimationCurve _curveY = AnimationCurve.Linear(0, 0, 1, 0);
    [SerializeField] private float _curveYMultiplier = 1;

    [Space] [SerializeField] private bool _startAtRandom = default;
	[SerializeField] private bool _loop = default;

    private float _startTime = 0;
    private float _endTime = 0;

    private void OnEnable()
    {
        _startTime = _useUnscaledTime ? Time.unscaledTime : Time.time;
        _endTime = _startTime + _duration;
		
        if(_startAtRandom)
        {
            // Shifting the window into the past starts part-way through the cycle. With a duration
            // of 1 and a roll of 0.3, progress is 0.3 at enable, so copies fall out of step.
            float random = Random.Range(0f, _duration);

            _startTime -= random;
            _endTime -= random;
        }
        
        float inverseLerpStart = Mathf.InverseLerp(_startTime, _endTime, _useUnscaledTime ? Time.unscaledTime : Time.time);
        float evaluatedScaleX = _curveX.Evaluate(inverseLerpStart) * _curveXMultiplier;
        float evaluatedScaleY = _curveY.Evaluate(inverseLerpStart) * _curveYMultiplier;

        transform.localScale = new Vector3(evaluatedScaleX, evaluatedScaleY, 1);
    }

    private void Update()
    {
        float time = _useUnscaledTime ? Time.unscaledTime : Time.time;

        // A loop restarts at the current time, so overshoot past the end is dropped; without
        // looping, the last scale written stays.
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
        float evaluatedScaleX = _curveX.Evaluate(inverseLerp) * _curveXMultiplier;
        float evaluatedScaleY = _curveY.Evaluate(inverseLerp) * _curveYMultiplier;

        transform.localScale = new Vector3(evaluatedScaleX, evaluatedScaleY, 1);
    }
}
