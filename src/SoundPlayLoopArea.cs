/*
 * Variant of SoundPlayLoop for a rectangular area between _boundLB and _boundRT. The range grows
 * by the area's extent, and while the listener is in range the playing sound is moved to the point
 * of the rectangle closest to the listener.
 */
using ClockStone;
using UnityEngine;

public class SoundPlayLoopArea : SoundPlayLoop
{
    [Header("Area")]
    [SerializeField]
    Transform _boundLB;
    [SerializeField]
    Transform _boundRT;

    float _additionalDistance;

    protected override bool GetIsListenerInRange()
    {
        return Vector2.Distance(_audioListener.position, transform.position) < _distanceFromListener + _additionalDistance;
    }

    private void Awake()
    {
        float xDiff = Mathf.Max(Mathf.Abs(transform.position.x - _boundLB.position.x), Mathf.Abs(transform.position.x - _boundRT.position.x));
        float yDiff = Mathf.Max(Mathf.Abs(transform.position.y - _boundLB.position.y), Mathf.Abs(transform.position.y - _boundRT.position.y));
        // This is the largest per-axis distance from this object to either corner. For example,
        // pivot (0,0) with corners (-3,-1) and (5,2) gives 5, so the default range of 6 becomes
        // 11.
        _additionalDistance = Mathf.Max(xDiff, yDiff);
    }

    protected override void Update()
    {
        base.Update();

        if (_listenerInRange && _audioListener != null && _sound != null)
        {
            Vector3 closestPos = _audioListener.position;
            // The sound keeps its own z, and clamping x and y puts it on the nearest point of the
            // rectangle, or at the listener's x and y when the listener is inside.
            closestPos.z = _sound.transform.position.z;
            closestPos.x = Mathf.Clamp(closestPos.x, _boundLB.position.x, _boundRT.position.x);
            closestPos.y = Mathf.Clamp(closestPos.y, _boundLB.position.y, _boundRT.position.y);
            _sound.transform.position = closestPos;
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (_boundRT != null & _boundLB != null)
        {
            Gizmos.DrawLine(_boundLB.position, _boundRT.position);
        }
    }
}
