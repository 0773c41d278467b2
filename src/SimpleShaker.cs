/*
 * Jitters the local X and Y position with sine waves whose amplitude follows curves over
 * normalized progress across _duration, leaving Z untouched. When the window ends, it either
 * restarts or puts X and Y back to 0 and optionally disables itself.
 */
using UnityEngine;

public class SimpleShaker : MonoBehaviour
{
    [SerializeField] private float _duration = 1;
    [SerializeField] private bool _useUnscaledTime = default;

    [Space]
    [SerializeField] private float _speedX = 1;
    [SerializeField] private AnimationCurve _curveAmountX = AnimationCurve.Linear(0, 1, 1, 1);
    [SerializeField] private float _speedY = 1;
    [SerializeField] private AnimationCurve _curveAmountY = AnimationCurve.Linear(0, 1, 1, 1);

    [Space] [SerializeField] private bool _startAtRandom = default;
	[SerializeField] private bool _loop = default;
    [SerializeField] private bool _disableOnFinish = default;

    private float _startTime = 0;
    private float _endTime = 0;

    private float _time = 0;
    
    private void OnEnable()
    {
        _startTime = _useUnscaledTime ? Time.unscaledTime : Time.time;
        _endTime = _startTime + _duration;
        
        if(_startAtRandom)
        {
            // A random offset puts each instance at a different point of its amplitude curves.
            float random = Random.Range(0f, _duration);

            _startTime -= random;
            _endTime -= random;
        }
    }

    private void Update()
    {
        _time = _useUnscaledTime ? Time.unscaledTime : Time.time;

        if(_time > _endTime)
        {
            if(_loop)
            {
                _startTime = _time;
                _endTime = _startTime + _duration;
            }
            else
            {
                // The shake writes absolute local positions, so the rest position is the parent
                // origin, not where the object stood before.
                transform.localPosition = new Vector3(0, 0, transform.localPosition.z);

                if(_disableOnFinish)
                    enabled = false;
            
                return;
            }
        }
        
        float inverseLerp = Mathf.InverseLerp(_startTime, _endTime, _time);

        // Phase comes from absolute time, not progress: speed is in radians per second, so a speed
        // of 10 repeats about every 0.63 s (2π/10).
        float sinX = Mathf.Sin(_time * _speedX);
        float sinY = Mathf.Sin(_time * _speedY);

        float amountX = sinX * _curveAmountX.Evaluate(inverseLerp);
        float amountY = sinY * _curveAmountY.Evaluate(inverseLerp);

        transform.localPosition = new Vector3(amountX, amountY, transform.localPosition.z);
    }
}
