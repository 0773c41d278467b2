using UnityEngine;

/// <summary>
/// Healing ray drawn from a source unit to a target unit: _healDelay seconds after Init the target
/// is healed by _healAmount, and after _duration the ray is gone. A target that is gone or dead
/// cancels the ray; a source that is gone leaves the ray starting where it was spawned.
/// </summary>
public class UnitHealingRay : MonoBehaviour
{
    [SerializeField] private LineRenderer _lineRenderer;
    [SerializeField] private float _healAmount = 10f;
    [SerializeField] private float _healDelay = 0.3f;
    [SerializeField] private float _duration = 0.6f;

    private UnitPawn _source;
    private UnitPawn _target;
    private float _healTime;
    private float _endTime;
    private bool _healed;
    private bool _initialised;

    /// <param name="fromOldWorld">Accepted for the callers' shape; both pass false and the ray
    /// behaves the same either way.</param>
    public void Init(UnitPawn source, UnitPawn target, bool fromOldWorld)
    {
        _source = source;
        _target = target;
        _healTime = Time.time + _healDelay;
        _endTime = Time.time + _duration;
        _initialised = true;
        UpdateLine();
    }

    private static Vector3 GetAimPoint(UnitPawn unit)
    {
        return unit.BehaviourRaycastTarget != null ? unit.BehaviourRaycastTarget.position : unit.transform.position;
    }

    private void UpdateLine()
    {
        Vector3 start = _source != null ? GetAimPoint(_source) : transform.position;
        _lineRenderer.SetPosition(0, start);
        _lineRenderer.SetPosition(1, GetAimPoint(_target));
    }

    private void Update()
    {
        if (!_initialised)
        {
            return;
        }

        if (_target == null || _target.IsDead)
        {
            Destroy(gameObject);
            return;
        }

        UpdateLine();

        if (!_healed && Time.time >= _healTime)
        {
            _healed = true;
            _target.HealthEntity.TakeHeal(_healAmount);
        }

        if (Time.time >= _endTime)
        {
            Destroy(gameObject);
        }
    }
}
