/*
 * A ground enemy that leaps at the player along a path driven by _jumper, telling the animator
 * when the jump is nearly done and when it ends. JumpToPlayer picks a landing point with two
 * raycasts and scales the duration with distance. It starts the jump with OnJumpEnded as the
 * finish callback, then runs a coroutine that fires an almost-landed trigger once enough of the
 * distance is covered. Footsteps mix a stone sound with an occasional voice, death events shake
 * the camera, and stun phases start and stop a set of looping sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitPawnEnemy22Golem : UnitPawn
{
    [Header("Golem")] 
    [SerializeField] private RigidbodyBallisticLerp _jumper;
    [SerializeField] private float _jumpDurationMinimum = 0.2f;
    [SerializeField] private float _jumpDurationMultiplier = 0.2f;
    [Space]
    [SerializeField] private CameraShakeProperties _shakeOnDeathEarly;
    [SerializeField] private CameraShakeProperties _shakeOnDeath;

    [SerializeField] private string[] _stunSoundIDs;
    [SerializeField] private string _footstepSoundStoneID;
    [SerializeField] private string _footstepSoundVoiceID;
    /// <summary>
    /// The chance per footstep that the voice sound also plays. For example, 0.25 means about one
    /// step in four.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float _footstepVoiceChance = 0.25f;
    
    [SerializeField, Range(0, 1f)]
    private float _prepareLandJumpDistance01 = 0.5f;
    private Coroutine _waitAlmostLandCoroutine;

    private List<ClockStone.AudioObject> _stunObjects = new List<ClockStone.AudioObject>();

    public void PlayFootstepSound()
    {
        AudioController.Play(_footstepSoundStoneID, transform.position);
        if (UnityEngine.Random.Range(0f, 1f) < _footstepVoiceChance)
        {
            AudioController.Play(_footstepSoundVoiceID, transform.position);
        }
    }
    
    /// <summary>
    /// Does nothing when there is no behaviour or target.
    /// </summary>
    public void JumpToPlayer()
    {
        if (_behaviourInstance == null || _behaviourInstance.PlayerTargetUnit == null)
        {
            return;
        }

        var startPos = _rigidBody2d.position;
        var playerUnit = _behaviourInstance.PlayerTargetUnit;
        var playerPos = (Vector2)playerUnit.transform.position;

        // ---- RAY: Start -> Player
        Vector2 dir1 = (playerPos - startPos).normalized;
        float dist1 = Vector2.Distance(startPos, playerPos);

        // Starts 0.24 units above the body and runs the full distance to the player. The first
        // pooled hit becomes the landing point.
        int hitCount1 = Physics2D.Raycast(
            startPos + Vector2.up * .24f,
            dir1,
            Constants.Physics.LevelCollisionsContactFilter,
            Constants.Physics.RaycastHit2DPool,
            dist1);

        if (hitCount1 > 0)
        {
            // Cast hit something between – land at the obstacle
            playerPos = Constants.Physics.RaycastHit2DPool[0].point;
        }

        // ---- RAY: Player -> Down
        Vector2 origin2 = playerUnit.BehaviourRaycastTarget.position;
        // The downward probe reaches 1 unit below the player's raycast target. It writes into the
        // same pooled buffer as the first ray, which is why the first hit point was copied into
        // playerPos before this cast.
        Vector2 dir2 = Vector2.down;
        float dist2 = 1f;

        // This hit is used only when no obstacle was found between the golem and the player.
        int hitCount2 = Physics2D.Raycast(
            origin2,
            dir2,
            Constants.Physics.LevelCollisionsContactFilter,
            Constants.Physics.RaycastHit2DPool,
            dist2);

        if (hitCount1 == 0 && hitCount2 > 0)
        {
            Debug.DrawLine(playerUnit.BehaviourRaycastTarget.position, Constants.Physics.RaycastHit2DPool[0].point, Color.white, 1f);
            // Ground below the player – land on that point instead
            playerPos = Constants.Physics.RaycastHit2DPool[0].point;
        }

        // The duration is the distance times the multiplier, but never below the minimum. With a
        // multiplier of 0.2, a 5-unit jump takes 1 second, while a 0.5-unit jump would give 0.1
        // and is raised to 0.2.
        float duration = Mathf.Max(
            _jumpDurationMinimum,
            Vector2.Distance(startPos, playerPos) * _jumpDurationMultiplier
        );
        
        // Faces left when the landing point lies left of the start.
        SetFlipLeft(playerPos.x < startPos.x, true);
        _jumper.StartMove(
            _rigidBody2d.position,
            playerPos,
            duration,
            OnJumpEnded
        );
        // Restarts the watcher so only one coroutine tracks the current jump.
        if (_waitAlmostLandCoroutine != null)
        {
            StopCoroutine(_waitAlmostLandCoroutine);
        }
        _waitAlmostLandCoroutine = StartCoroutine(CWaitForAlmostLand());
    }

    /// <summary>
    /// Polls once per frame. If the jump stops before reaching the threshold, the coroutine ends
    /// quietly; otherwise it fires onAlmostLanded once.
    /// </summary>
    private IEnumerator CWaitForAlmostLand()
    {
        while (true)
        {
            if (!_jumper.IsRunning)
            {
                _waitAlmostLandCoroutine = null;
                yield break;
            }

            if (_jumper.DistanceCovered01 >= _prepareLandJumpDistance01)
            {
                _unitAnimatorController.TriggerOnce("onAlmostLanded");
                _waitAlmostLandCoroutine = null;
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Passed to _jumper.StartMove and invoked when the jump finishes.
    /// </summary>
    private void OnJumpEnded()
    {
        _unitAnimatorController.TriggerOnce("onJumpEnded");
    }

    private void OnAnimationCallbackDeathShakeEarly()
    {
        _shakeOnDeathEarly.Apply(IsFlipX);
    }

    private void OnAnimationCallbackDeathShake()
    {
        _shakeOnDeath.Apply(IsFlipX);
    }
    
    /// <summary>
    /// Stun start plays one attached sound per configured ID. Stun end stops each stored sound and
    /// empties the list.
    /// </summary>
    private void OnAnimationPhaseChanged(EAnimationPhase phase, bool value)
    {
        if (phase == EAnimationPhase.Stunned)
        {
            if (value)
            {
                for (var i = 0; i < _stunSoundIDs.Length; i++)
                {
                    _stunObjects.Add(AudioController.Play(_stunSoundIDs[i], transform));
                }
            }
            else
            {
                for (var i = 0; i < _stunObjects.Count; i++)
                {
                    _stunObjects[i].Stop();
                }
                _stunObjects.Clear();
            }
        }
    }
    
    protected override void Awake()
    {
        base.Awake();
        _unitAnimatorController.OnPhaseStateChangedAction += OnAnimationPhaseChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _unitAnimatorController.OnPhaseStateChangedAction -= OnAnimationPhaseChanged;
    }
}
