/*
 * Physical side of the two-stage boss. Awake makes the pawn ignore damage and turns off its damage
 * collider. InitStage2 reverses that, makes the body dynamic and shows the spear. For the pace
 * breaker, FixedUpdate moves the kinematic body toward the target it is flying to. Landing clears
 * that target and moves the pawn to the landing point before restoring physics. Kneel hides the
 * spear and brings the sprite back to its base offset.
 */
using System;
using System.Collections;
using UnityEngine;

public class UnitPawnBossSculptor : UnitPawn
{
    [Header("Boss Sculptor")]
    [SerializeField] private Collider2D _damageReceiverCollider;
    [SerializeField] private GameObject _spear;
    [SerializeField] private SimpleTranslatorCurve _translator;
    [SerializeField] private float _paceBreakerFlySpeed = 2.0f;
    [SerializeField] private float _paceBreakerLandDuration = 1.0f;

    private const string k_paceBreakerAnimatorKey = "doingPaceBreaker";
    private const string k_kneelAnimatorKey = "doKneel";

    private Transform _paceBreakerFlyTransform;

    public event Action OnKneelingAction;

    public void InitStage2()
    {
        _damageReceiverCollider.enabled = true;
        _healthEntity.IgnoreDamageRelease();
        _rigidBody2d.bodyType = RigidbodyType2D.Dynamic;
        _spear.SetActive(true);
    }

    public void SetPaceBreakerFlyTransform(Transform target)
    {
        _paceBreakerFlyTransform = target;
        // While a target is set, the body is kinematic and FixedUpdate moves it. Clearing the
        // target makes the body dynamic again.
        _rigidBody2d.bodyType = (target == null) ? RigidbodyType2D.Dynamic : RigidbodyType2D.Kinematic;
    }

    public void SetPaceBreakerLandToTransform(Transform target, Action onLanded)
    {
        // The flying target is cleared first, so FixedUpdate stops steering while the rigidbody
        // mover runs the landing.
        _paceBreakerFlyTransform = null;
        _rigidbodyMover.StartMove(transform.position, target.position, _paceBreakerLandDuration, () =>
        {
            _rigidBody2d.bodyType = RigidbodyType2D.Dynamic;
            SetPaceBreakerAnimation(false);
            onLanded?.Invoke();
        });
    }

    public void SetPaceBreakerAnimation(bool value)
    {
        _unitAnimatorController.SetBool(k_paceBreakerAnimatorKey, value);
    }

    public void Kneel()
    {
        StartCoroutine(CLandForKneel());
        _spear.SetActive(false);
        _spriteRenderer.transform.localPosition = Vector3.zero;
        _unitAnimatorController.SetTrigger(k_kneelAnimatorKey, true);
    }

    public override void Die_Internal(int deathAnimationIndex = 0)
    {
        base.Die_Internal(deathAnimationIndex);
        _spear.SetActive(false);
    }

    private IEnumerator CLandForKneel()
    {
        // The translator is turned off before the sprite is moved back to zero over half a second.
        _translator.enabled = false;

        float timeStart = Time.time;
        float timeEnd = timeStart + 0.5f;
        Vector3 startPos = _spriteRenderer.transform.localPosition;
        while (Time.time < timeEnd)
        {
            float time01 = Mathf.InverseLerp(timeStart, timeEnd, Time.time);
            _spriteRenderer.transform.localPosition = Vector3.Lerp(startPos, Vector3.zero, time01);
            yield return null;
        }

        _spriteRenderer.transform.localPosition = Vector3.zero;
    }

    private void OnAnimationCallbackKneeling()
    {
        OnKneelingAction?.Invoke();
    }

    protected override void Awake()
    {
        base.Awake();
        // The damage collider starts off here, and InitStage2 turns it back on.
        _healthEntity.IgnoreDamageRetain();
        _damageReceiverCollider.enabled = false;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (_paceBreakerFlyTransform != null)
        {
            // Moves at most speed times fixedDeltaTime per step; for example, at 2.0 and 0.02 that
            // is 0.04 units per physics step.
            _rigidBody2d.MovePosition(Vector2.MoveTowards(transform.position, _paceBreakerFlyTransform.position, _paceBreakerFlySpeed * Time.fixedDeltaTime));
        }
    }
}
