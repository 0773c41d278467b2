using UnityEngine;

/// <summary>
/// Ray of the player's grave-detonation spell: a line grows from the player to one grave over the
/// travel time given to Init; when it arrives the grave blows up (the explosion prefab does the
/// damage) and the ray is gone. A grave that is gone before then cancels the ray.
/// </summary>
public class GraveDetonateRay : MonoBehaviour
{
    [SerializeField] private LineRenderer _lineRenderer;
    [SerializeField] private Transform _explosionPrefab;

    private PlayerPawn _player;
    private UnitSpawnerGrave _grave;
    private float _startTime;
    private float _arrivalTime;
    private bool _initialised;

    public void Init(PlayerPawn player, UnitSpawnerGrave grave, float travelTime)
    {
        _player = player;
        _grave = grave;
        _startTime = Time.time;
        _arrivalTime = _startTime + travelTime;
        _initialised = true;
        UpdateLine();
    }

    private void UpdateLine()
    {
        Vector3 start = (_player != null && _player.BehaviourRaycastTarget != null) ? _player.BehaviourRaycastTarget.position : transform.position;
        Vector3 end = _grave.transform.position;
        float progress = _arrivalTime > _startTime ? Mathf.InverseLerp(_startTime, _arrivalTime, Time.time) : 1f;
        _lineRenderer.SetPosition(0, start);
        _lineRenderer.SetPosition(1, Vector3.Lerp(start, end, progress));
    }

    private void Update()
    {
        if (!_initialised)
        {
            return;
        }

        // Also true when the grave was raised or blown up by something else meanwhile.
        if (_grave == null || !_grave.gameObject.activeInHierarchy)
        {
            Destroy(gameObject);
            return;
        }

        UpdateLine();

        if (Time.time >= _arrivalTime)
        {
            Instantiate(_explosionPrefab, _grave.transform.position, Quaternion.identity);
            _grave.DestroyGrave();
            Destroy(gameObject);
        }
    }
}
