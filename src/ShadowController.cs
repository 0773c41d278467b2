using UnityEngine;

/// <summary>
/// Drop shadow of a unit, a separate object that its pawn creates and destroys. Every frame it
/// looks straight down from the origin for level ground within _maxDistance and sits on the hit
/// point, shrinking as the origin rises; with no ground in reach, or when ShouldRender is off, it
/// is not drawn. It faces the same way as its pawn.
/// </summary>
public class ShadowController : MonoBehaviour
{
    /// <summary>
    /// Turned off by the pawn when the body is gone (gibbed).
    /// </summary>
    public bool ShouldRender = true;

    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private float _maxDistance = 1f;

    private Transform _origin;
    private UnitPawn _unitPawn;
    private Vector3 _initialScale;

    public void Init(Transform origin, UnitPawn unitPawn)
    {
        _origin = origin;
        _unitPawn = unitPawn;
        Follow();
    }

    private void Follow()
    {
        if (_origin == null)
        {
            _spriteRenderer.enabled = false;
            return;
        }

        int hits = Physics2D.Raycast(_origin.position, Vector2.down, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, _maxDistance);
        if (hits == 0)
        {
            _spriteRenderer.enabled = false;
            return;
        }

        RaycastHit2D hit = Constants.Physics.RaycastHit2DPool[0];
        transform.position = new Vector3(hit.point.x, hit.point.y, transform.position.z);
        // Full size on the ground, shrinking to nothing at _maxDistance above it.
        float size = _maxDistance > 0f ? 1f - Mathf.Clamp01(hit.distance / _maxDistance) : 1f;
        transform.localScale = _initialScale * size;

        if (_unitPawn != null)
        {
            _spriteRenderer.flipX = _unitPawn.IsFlipX;
        }
        _spriteRenderer.enabled = ShouldRender;
    }

    private void Awake()
    {
        _initialScale = transform.localScale;
    }

    private void LateUpdate()
    {
        Follow();
    }
}
