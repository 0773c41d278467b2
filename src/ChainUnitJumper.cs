/*
 * Moves this object from unit to unit as a chain. StartActivity resets state and calls DoNextJump,
 * which picks the nearest eligible active unit within range, optionally requiring a clear line
 * past Ground-layer colliders. CJumpToTarget then moves toward that unit every frame, raises
 * OnJumpDone on arrival, waits, and calls DoNextJump again. OnChainDone ends the chain when the
 * jump limit is reached, when no UnitsHandler instance exists, or when no target is found.
 * _currentTarget and _previousTargets carry over between jumps, so the same unit is never picked
 * twice in a row and, optionally, never again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChainUnitJumper : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _orbSpriteRenderer;
    public SpriteRenderer OrbSpriteRenderer => _orbSpriteRenderer;

    [SerializeField] private TrailRenderer _trailRenderer;
    public TrailRenderer TrailRenderer => _trailRenderer;

    /// <summary>
    /// Compared with _jumpsDone before every jump; 3 gives three landings, and 0 ends the chain as
    /// soon as it starts.
    /// </summary>
    [SerializeField] private int _jumpMaximumCount;
    /// <summary>
    /// Search radius for every jump after the first; the first jump uses _firstRange instead.
    /// </summary>
    [SerializeField] private float _maxRangef;
    [SerializeField] private float _firstRange = 999f;

    [SerializeField] private float _moveSpeed;

    /// <summary>
    /// Pause after OnJumpDone before the next search; zero or less skips the wait.
    /// </summary>
    [SerializeField] private float _onTargetWaitTime;
    
    [SerializeField] private bool _doNotRepeatTargets;
    [SerializeField] private bool _checkRaycastCollisions;
    [SerializeField] private bool _autoStart = true;
    /// <summary>
    /// Only consulted when raycasts are enabled and the first jump found no target.
    /// </summary>
    [SerializeField] private bool _defaultToClosestWhenRaycastFailOnFirstJump = true;

    [Header("SFX")]
    [SerializeField] private string _jumpSoundId;
    [SerializeField] private string _landSoundId;

    /// <summary>
    /// Incremented on each landing, not on each departure.
    /// </summary>
    private int _jumpsDone;

    /// <summary>
    /// Gets every target jumped to and is cleared by StartActivity; it is only read when
    /// _doNotRepeatTargets is set.
    /// </summary>
    private List<UnitController> _previousTargets = new List<UnitController>();

    private UnitController _currentTarget;

    public event System.Action<UnitController> OnJumpDone;
    public event System.Action OnChainDone;

    /// <summary>
    /// Held so that starting a new jump can stop one still in progress.
    /// </summary>
    private Coroutine _jumpCoroutine;

    /// <summary>
    /// Calling this again restarts the chain from zero jumps with an empty history.
    /// </summary>
    public void StartActivity()
    {
        _currentTarget = null;
        _jumpsDone = 0;

        _previousTargets.Clear();

        DoNextJump();
    }

    private void DoNextJump()
    {
        // Uses >= so the chain ends once exactly _jumpMaximumCount landings have happened.
        if(_jumpsDone >= _jumpMaximumCount)
        {
            OnChainDone?.Invoke();
            return;
        }

        UnitsHandler unitsHandler = Singleton<UnitsHandler>.Instance;
        if(unitsHandler == null)
        {
            OnChainDone?.Invoke();
            return;
        }
        
        UnitController[] allUnits = unitsHandler.ActiveUnits;

        List<UnitController> forFirstJumpToAvoid = _jumpsDone > 0 ? null : new List<UnitController>();

        UnitController newTarget = null;
        // Starts at the range limit and shrinks to each accepted unit's distance, so the loop ends
        // holding the nearest eligible unit. The comparison is strict, so a unit exactly at the
        // range is skipped.
        float distanceToTarget = _jumpsDone > 0 ? _maxRangef : _firstRange;

        Vector2 thisPos = transform.position;

        for (int i = 0; i < allUnits.Length; i++)
        {
            UnitController unit = allUnits[i];

            // Skipped even when repeats are allowed, so the chain never lands on the same unit
            // twice in a row.
            if(unit == _currentTarget)
                continue;

            if (unit.IsDead)
                continue;

            if (!unit.IsTargetableForChainJumper)
                continue;

            if (_doNotRepeatTargets && _doNotRepeatTargets && _previousTargets.Contains(unit))
                continue;
       
            // Distance is measured to the unit's BehaviourRaycastTarget, the same point the object
            // later moves to.
            bool isCloser = Vector2.Distance(unit.BehaviourRaycastTarget.position, transform.position) < distanceToTarget;
            if(isCloser)
            {
                if (!_checkRaycastCollisions)
                {
                    distanceToTarget = Vector2.Distance(unit.BehaviourRaycastTarget.position, transform.position);
                    newTarget = unit;
                }
                else
                {
                    if(_jumpsDone == 0)
                    {
                        forFirstJumpToAvoid.Add(unit);
                    }
                    
                    Vector2 unitPosition = unit.BehaviourRaycastTarget.position;
                    float distance = Vector2.Distance(unit.BehaviourRaycastTarget.position, transform.position);
                    Vector2 direction = (unitPosition-thisPos).normalized;

                    // Casts only against the Ground layer and only as far as the unit. The result
                    // is the hit count written into the shared pool, so zero means nothing blocks
                    // the path.
                    int raycastResult = Physics2D.Raycast(thisPos, direction, Constants.Physics.LevelCollisionsOnlyGroundContactFilter, Constants.Physics.RaycastHit2DPool, distance);

                    // Editor-only visual: white for a clear line, magenta for a blocked one, shown
                    // for one second.
                    Debug.DrawRay(thisPos, direction * distance, raycastResult == 0 ? Color.white : Color.magenta, 1);
                    if (raycastResult == 0)
                    {
                        distanceToTarget = Vector2.Distance(unit.BehaviourRaycastTarget.position, transform.position);
                        newTarget = unit;
                    }
                }
            }
        }
        
        if (newTarget == null)
        {
            if (_jumpsDone == 0 && _checkRaycastCollisions && _defaultToClosestWhenRaycastFailOnFirstJump)
            {
                // The fallback asks the units handler for the closest active unit; this method
                // applies no range or raycast check to that result.
                newTarget = unitsHandler.GetClosestActive(transform.position, out float _, false);
                // it was failing while cancelling from stance on milestone HUB, turned out...
                // ... chain is destroyed with jumper, but jumper waits a little bit in coroutine befoer coming back to destroy
                // ... so don't worry about it - it's just delay
                Debug.Log("ChainUnitJumper::DoNextJump() - failed to find first target with raycasts enabled. Defaulting to closest generally speaking");
            }
           
        }

        if (newTarget == null)
        {
            // can't get lost and wander around like Rip Van Clunk 24/7
            // there is a death behaviour for this in VisualOrbChain
            OnChainDone?.Invoke();
            return;
        }

        // Stopping the old coroutine first ensures that two jumps never move the object at the
        // same time.
        if(_jumpCoroutine != null)
        {
            StopCoroutine(_jumpCoroutine);
        }

        _jumpCoroutine = StartCoroutine(CJumpToTarget(newTarget));
        return;

        
    }

    private IEnumerator CJumpToTarget(UnitController target)
    {
        if(!string.IsNullOrEmpty(_jumpSoundId))
        {
            AudioController.Play(_jumpSoundId, transform.position, null);
        }

        // The target is recorded before moving, so the next search already excludes it.
        _currentTarget = target;

        _previousTargets.Add(_currentTarget);

        // you might be tempted to think you can speed this bit up with distance squared, but you gotta know there is a prize for you if you don't :D
        Vector3 posNow = transform.position;
        // The loop condition uses the target's live position, so it runs zero times and lands in
        // the same frame when the object is already within 0.04 units.
        Vector3 targetPos = _currentTarget.BehaviourRaycastTarget.position;
        // at least once to make delay be 0 too if you're enough in range
        while (Vector2.Distance(posNow, _currentTarget.BehaviourRaycastTarget.position) > .04f)
        {
            posNow = transform.position;
            // Re-read every frame so a moving target is followed until it is reached.
            targetPos = _currentTarget.BehaviourRaycastTarget.position;
            // MoveTowards caps the step at _moveSpeed * deltaTime and never overshoots. For
            // example, speed 5 at 60 fps moves about 0.083 units per frame.
            Vector2 delta = Vector2.MoveTowards(posNow, targetPos, _moveSpeed * Time.deltaTime) - (Vector2)posNow;
            transform.Translate(delta);

            yield return null;
        }

        if(!string.IsNullOrEmpty(_landSoundId))
        {
            AudioController.Play(_landSoundId, transform.position, null);
        }

        // Counted before OnJumpDone fires, so handlers see the updated count.
        _jumpsDone++;

        OnJumpDone?.Invoke(_currentTarget);

        if(_onTargetWaitTime > 0)
        {
            yield return new WaitForSeconds(_onTargetWaitTime);
        }

        // Cleared before DoNextJump, because DoNextJump stops any non-null _jumpCoroutine and
        // would otherwise stop this same running coroutine.
        _jumpCoroutine = null;

        DoNextJump();
    }

    /// <summary>
    /// With _autoStart off, the chain waits until StartActivity is called from elsewhere.
    /// </summary>
    private void Start()
    {
        if (_autoStart)
            StartActivity();
    }
}
