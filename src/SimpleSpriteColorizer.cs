/*
 * Animates the colour of the required SpriteRenderer by sampling per-channel curves on progress
 * from 0 to 1 across _duration, restarting the window on each enable. Only channels whose use flag
 * is set are written; the others keep the renderer's current value. When the window ends without
 * looping, the end flags decide what happens next.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SimpleSpriteColorizer : MonoBehaviour
{
    [SerializeField] private float _duration = 1;

    [SerializeField] private AnimationCurve _curveR = AnimationCurve.Linear(0, 1, 1, 1);
    [SerializeField] private AnimationCurve _curveG = AnimationCurve.Linear(0, 1, 1, 1);
    [SerializeField] private AnimationCurve _curveB = AnimationCurve.Linear(0, 1, 1, 1);
    [SerializeField] private AnimationCurve _curveA = AnimationCurve.Linear(0, 1, 1, 1);

    [SerializeField] private bool _loop = default;
    
    [Space] [SerializeField] private bool _useR = default;
    [SerializeField] private bool _useG = default;
    [SerializeField] private bool _useB = default;
    [SerializeField] private bool _useA = default;
    
    [Space] [SerializeField] private bool _destroyOnEnd = default;
    [SerializeField] private bool _disableObjectOnEnd = default;
    [SerializeField] private bool _disableComponentOnEnd = default;

    private float _startTime = 0;
    private float _endTime = 0;

    SpriteRenderer _renderer = null;

    private void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }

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
                // Destroying takes precedence and returns at once, while disabling the object and
                // disabling the component can both apply. With no end flag set, Update keeps
                // returning here and the last colour written stays.
                if(_destroyOnEnd)
                {
                    Destroy(gameObject);
                    return;
                }

                if(_disableObjectOnEnd)
                    gameObject.SetActive(false);

                if(_disableComponentOnEnd)
                    enabled = false;

                return;
            }
        }
        
        // InverseLerp clamps, so progress stays between 0 and 1; e.g. a duration of 2 and 0.5 s
        // after enable gives 0.25.
        float inverseLerp = Mathf.InverseLerp(_startTime, _endTime, Time.time);

        Color col = _renderer.color;

        if(_useR)
            col.r = _curveR.Evaluate(inverseLerp);
        if(_useG)
            col.g = _curveG.Evaluate(inverseLerp);
        if(_useB)
            col.b = _curveB.Evaluate(inverseLerp);
        if(_useA)
            col.a = _curveA.Evaluate(inverseLerp);

        _renderer.color = col;
    }
}
