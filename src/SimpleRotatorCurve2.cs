/*
 * Rotates about local Z by a curve sampled on normalized progress from 0 to 1 over _duration,
 * restarting from each enable. With looping off, it stops writing after the duration and keeps the
 * last rotation.
 */
using UnityEngine;

public class SimpleRotatorCurve2 : MonoBehaviour
{
    [SerializeField] private float _duration = 1;
    [SerializeField] private AnimationCurve _rotationCurve = AnimationCurve.Linear(0, 0, 1, 360);
	[SerializeField] private bool _loop = default;

    private float _startTime = 0;
    private float _endTime = 0;

    private void OnEnable()
    {
        _startTime = Time.time;
        _endTime = _startTime + _duration;
    }

    private void Update()
    {
        if(Time.time > _endTime)
        {
            if(_loop)
            {
                _startTime = Time.time;
                _endTime = _startTime + _duration;
            }
            else
            {
                return;
            }
        }
        
        // Example: with a duration of 2, one second after enable gives 0.5, which the default
        // curve maps to 180 degrees.
        float inverseLerp = Mathf.InverseLerp(_startTime, _endTime, Time.time);
        float evaluatedRotation = _rotationCurve.Evaluate(inverseLerp);

        transform.localRotation = Quaternion.Euler(0, 0, evaluatedRotation);
    
    }
}
