/*
 * Drives a tentacle that grows sideways from the boss to a given x, waits, then shrinks back,
 * stretching its sprite to span the gap and leaving spikes along the way. Expand activates the
 * object, plays a sound and runs CExpand. CExpand moves the tip with the expand damager on, drops
 * spikes every _spikeSpawnInterval, waits _stuckWaitTime and raises OnReachedWall. Retract runs
 * CRetract, which moves back under the retract damager, places spikes on ground found by a short
 * downward ray, and deactivates the object. _toLeft flips every direction sign. _lastSpikePos and
 * _lastSpikeIndex carry over between phases and between uses.
 */
using System;
using System.Collections;
using UnityEngine;

public class BossInfantWideTentacle : MonoBehaviour
{
    public event Action<BossInfantWideTentacle> OnReachedWall = null;
    [SerializeField] private Transform _bossTransform = null;
    [SerializeField] private SpriteRenderer _renderer = null;
    [SerializeField] private float _expandSpeed;
    [SerializeField] private float _stuckWaitTime;
    [SerializeField] private float _retractSpeed;
    [SerializeField] private bool _toLeft;
    [SerializeField] private GameObject _damagerExpand = null;
    [SerializeField] private GameObject _damagerRetract = null;
    [Space]
    [SerializeField] private Transform[] _spikePrefabs = null;
    [SerializeField] private float _spikeSpawnInterval;
    /// <summary>
    /// Fixed world y for spikes dropped while expanding; retract spikes use a raycast hit instead.
    /// </summary>
    private const float k_spikeSpawnPosY = -81.2546f;
    /// <summary>
    /// Start distance of the tip from its parent and the initial sprite width.
    /// </summary>
    private const float k_initialOffset = 0.32f;
    [Space]
    [SerializeField] private string _soundOutID;
    [SerializeField] private string _soundInID;
    private float _lastSpikePos = 0f;
    private int _lastSpikeIndex = 0;

    public void Expand(float targetPosX)
    {
        // Activation must come before StartCoroutine, since Unity cannot start a coroutine on an
        // inactive object.
        gameObject.SetActive(true);
        AudioController.Play(_soundOutID, transform);
        StartCoroutine(CExpand(targetPosX));
    }

    public void Retract()
    {
        AudioController.Play(_soundInID, transform);
        // Expects the object still active from Expand; CRetract deactivates it when done.
        StartCoroutine(CRetract());
    }

    private IEnumerator CExpand(float targetPosX)
    {
        transform.localPosition = new Vector2(k_initialOffset * (_toLeft ? -1f : 1f), 0f);
        _renderer.size = new Vector2(k_initialOffset, _renderer.size.y);
        _damagerExpand.SetActive(true);
        _damagerRetract.SetActive(false);
        _lastSpikePos = transform.position.x;

        // Loops until the tip passes targetPosX in its direction, so it can overshoot by up to one
        // frame of movement.
        while (_toLeft ? (targetPosX < transform.position.x) : (transform.position.x < targetPosX))
        {
            transform.Translate(_expandSpeed * Time.deltaTime * (_toLeft ? -1f : 1f), 0f, 0f);
            // Sprite width always equals the horizontal distance from the boss to the tip.
            _renderer.size = new Vector2(Mathf.Abs(_bossTransform.position.x - transform.position.x), _renderer.size.y);
            // With an interval of 1.5, a spike appears each time the tip has moved more than 1.5
            // units since the last one.
            if (Mathf.Abs(transform.position.x - _lastSpikePos) > _spikeSpawnInterval)
            {
                _lastSpikePos = transform.position.x;
                Vector2 spikePos = new Vector2(transform.position.x, k_spikeSpawnPosY);
                // The index advances before use, so with three prefabs a fresh tentacle uses 1, 2,
                // 0, 1, and so on.
                _lastSpikeIndex++;
                if (_lastSpikeIndex >= _spikePrefabs.Length)
                {
                    _lastSpikeIndex = 0;
                }
                Transform spike = Instantiate(_spikePrefabs[_lastSpikeIndex], spikePos, Quaternion.identity);
                // Mirrors the spike against the renderer's flip; retract spikes use the opposite
                // sign.
                spike.localScale = new Vector3(_renderer.flipX ? 1f : -1f, 1f, 1f);
            }
            yield return null;
        }
        // Neither damager is active during the stuck wait, since the retract damager was turned
        // off at the start.
        _damagerExpand.SetActive(false);
        yield return new WaitForSeconds(_stuckWaitTime);

        OnReachedWall?.Invoke(this);
    }

    private IEnumerator CRetract()
    {
        _damagerRetract.SetActive(true);
        // Stops once the tip is within k_initialOffset of the boss's x.
        while (_toLeft ? transform.position.x < _bossTransform.position.x - k_initialOffset : transform.position.x > _bossTransform.position.x + k_initialOffset)
        {
            transform.Translate(_retractSpeed * Time.deltaTime * (_toLeft ? 1f : -1f), 0f, 0f);
            _renderer.size = new Vector2(Mathf.Abs(_bossTransform.position.x - transform.position.x), _renderer.size.y);
            if (Mathf.Abs(transform.position.x - _lastSpikePos) > _spikeSpawnInterval)
            {
                _lastSpikePos = transform.position.x;
                // Casts 1 unit down into the shared hit pool against level collisions; a spike is
                // placed only when ground is that close, at the hit point, using a random prefab.
                if (Physics2D.Raycast(transform.position, Vector2.down, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 1f) > 0)
                {
                    Vector2 spikePos = Constants.Physics.RaycastHit2DPool[0].point;
                    Transform spike = Instantiate(_spikePrefabs[UnityEngine.Random.Range(0, _spikePrefabs.Length)], spikePos, Quaternion.identity);
                    spike.localScale = new Vector3(_renderer.flipX ? -1f : 1f, 1f, 1f);
                }
            }
            yield return null;
        }
        _damagerRetract.SetActive(false);
        gameObject.SetActive(false);
        Debug.Log("Retracted " + gameObject.name);
    }
}
