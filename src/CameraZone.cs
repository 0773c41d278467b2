/*
 * Trigger volume that registers itself with the CameraController singleton while a collider on the
 * "Player" layer is inside it, and exposes a camera target position and an optional zoom for the
 * controller to read. Activate and Deactivate are virtual so subclasses can add work before
 * handing the zone on.
 */
using UnityEngine;

public class CameraZone : MonoBehaviour
{
    [SerializeField]
    protected Transform _targetPositionTransform;

    [SerializeField]
    protected bool _affectZoom;
    [SerializeField]
    protected float _targetZoom;

    public Vector3 TargetPos { get { return _targetPositionTransform.position; } }
    public bool AffectZoom { get { return _affectZoom; } }
    public float TargetZoom { get { return _targetZoom; } }

    public virtual void Activate()
    {
        Singleton<CameraController>.Instance.CameraZoneEnter(this);
    }

    public virtual void Deactivate()
    {
        Singleton<CameraController>.Instance.CameraZoneExit(this);
    }

    /// <summary>
    /// NameToLayer returns -1 if no layer has that name, and in that case no collider matches and
    /// the zone never activates.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Activate();
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Deactivate();
        }
    }
}
