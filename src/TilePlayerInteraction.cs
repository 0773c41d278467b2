/*
 * Inspector-set data for a step-up or ledge-grab point: a target transform, a delayed-start
 * transform with its duration, and a left-facing flag, all read-only.
 */
using UnityEngine;

public class TilePlayerInteraction : MonoBehaviour
{
    public enum ETilePlayerInteractionType
    {
        StepUpTile,
        LedgeGrab
    }

    [SerializeField]
    private Transform _targetPos;
    [SerializeField]
    private Transform _delayedStartPos;
    [SerializeField]
    private float _delayedStartDuration;
    [SerializeField]
    private bool _toLeft;

    public bool ToLeft => _toLeft;
    /// <summary>
    /// Read from the transform on each access, so runtime moves are reflected.
    /// </summary>
    public Vector2 TargetPosition => _targetPos.position;
    public Vector2 DelayedStartPosition => _delayedStartPos.position;

    public Transform TargetTransform => _targetPos;
    public Transform DelayedStartTransform => _delayedStartPos;
    public float DelayedStartDuration => _delayedStartDuration;

    [SerializeField]
    private ETilePlayerInteractionType _interactionType;
    public ETilePlayerInteractionType InteractionType => _interactionType;
}
