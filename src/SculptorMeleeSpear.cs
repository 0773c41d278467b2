/*
 * A melee spear that keeps aiming at the player and thrusts along a curve when the player comes
 * close and the cooldown is over. Update handles aiming and starts CAttack, which moves the spear
 * tip, turns the damager on and off, and sets _shouldHaltAim to freeze aiming during part of the
 * thrust. _attackCoroutine marks an attack in progress, and OnDisable undoes what a stopped attack
 * leaves behind.
 */
using System.Collections;
using UnityEngine;

public class SculptorMeleeSpear : MonoBehaviour
{
    [SerializeField]
    private float _cooldown = 7f;
    [SerializeField]
    private float _triggerRange = 1.5f;
    /// <summary>
    /// Sampled over normalized progress 0 to 1; its value becomes the tip's local y offset.
    /// </summary>
    [SerializeField]
    private AnimationCurve _attackCurve;
    [SerializeField]
    private float _attackAnimDuration = 1f;
    /// <summary>
    /// A fraction of the attack progress, not seconds; with _attackTimeInCurve 0.4 and this at 0.1,
    /// the damager is on from 40% to 50% of the attack.
    /// </summary>
    [SerializeField]
    private float _damagerEnabledTime = 0.1f;
    [SerializeField]
    [Range(0f, 1f)]
    private float _attackTimeInCurve;
    /// <summary>
    /// Compared against normalized progress, so 0.5 starts the effect and sound halfway through the
    /// attack.
    /// </summary>
    [SerializeField]
    private float _anticipTime = 0.5f;


    /// <summary>
    /// Progress window (x to y, exclusive) during which aiming is frozen so the thrust keeps its
    /// direction.
    /// </summary>
    [SerializeField]
    private Vector2 _haltAimRange;

    [SerializeField]
    private Transform _translateTarget;
    [SerializeField]
    private GameObject _damager;
    [SerializeField]
    private GameObject _anticipFX;

    [SerializeField]
    private string _attackSoundID;


    private PlayerController _player;

    private float _lastAttackTimestamp;
    private Coroutine _attackCoroutine;

    private bool _shouldHaltAim;



    private IEnumerator CAttack()
    {
        float startTime = Time.time;
        float endTime = startTime + _attackAnimDuration;

        Vector3 newPos = Vector3.zero;

        bool anticipWasTriggered = false;
        while (Time.time < endTime)
        {
            float percentage = Mathf.InverseLerp(startTime, endTime, Time.time);

            newPos.y = _attackCurve.Evaluate(percentage);
            _translateTarget.localPosition = newPos;


            _damager.SetActive(_attackTimeInCurve < percentage && percentage < (_attackTimeInCurve + _damagerEnabledTime));

            _shouldHaltAim = _haltAimRange.x < percentage && percentage < _haltAimRange.y;

            if (!anticipWasTriggered && percentage > _anticipTime)
            {
                anticipWasTriggered = true;
                _anticipFX.SetActive(true);
                AudioController.Play(_attackSoundID);
            }

            yield return null;
        }


        // The cooldown counts from the end of the attack, not from its start.
        _translateTarget.localPosition = Vector3.zero;
        _lastAttackTimestamp = Time.time;
        _shouldHaltAim = false;

        _attackCoroutine = null;
    }

    private void OnEnable()
    {
        _player = SceneController.Instance.Player;
        // Resets the timer so a newly enabled spear waits a full cooldown before it can attack.
        _lastAttackTimestamp = Time.time;
    }

    private void OnDisable()
    {
        // Stopping the coroutine skips its cleanup, so the tip offset, damager and halted aim are
        // reset here.
        if (_attackCoroutine != null)
        {
            StopCoroutine(_attackCoroutine);
            _attackCoroutine = null;
            _translateTarget.localPosition = Vector3.zero;
            _damager.SetActive(false);
            _shouldHaltAim = false;
        }
    }

    private void Update()
    {
        if (!_shouldHaltAim)
        {
            // Rotates local up toward the player's target, using only 2D positions.
            Quaternion angles = Quaternion.FromToRotation(Vector3.up, (Vector2)_player.BehaviourRaycastTarget.position - (Vector2)transform.position);
            transform.localRotation = angles;
            if (_anticipFX.activeSelf)
            {
                _anticipFX.transform.rotation = Quaternion.identity;
            }
        }


        // Needs no attack in progress, the cooldown elapsed, and the player within range.
        if (_attackCoroutine == null
            && Time.time > _lastAttackTimestamp + _cooldown
            && Vector2.Distance(_player.BehaviourRaycastTarget.position, transform.position) < _triggerRange)
        {
            _attackCoroutine = StartCoroutine(CAttack());
        }
    }
}
