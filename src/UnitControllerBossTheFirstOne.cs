/*
 * Controls a unit that repairs a mirror. Init points it at the mirror, queues the heal animation
 * and joins a shared health entity to its damage receiver. When HealStateChanged(true) is called,
 * a coroutine heals the mirror one tick at a time until the mirror reports it is done. The
 * coroutine then sets the mirror back to nominal, raises OnMirrorRepairDone and ends the heal, and
 * the unit destroys itself when its disappear animation callback fires.
 */
using System;
using System.Collections;
using UnityEngine;

public class UnitControllerBossTheFirstOne : UnitController
{
    [Header("The First One")]
    [SerializeField] private float _mirrorRepairTickValue;
    [SerializeField] private float _mirrorRepairTickInterval;

    private UnitPawnBossTheFirstOne _unitPawnFirstOne;
    private SculptorMirror          _targetMirror;

    private Coroutine               _repairCoroutine;

    public event Action<SculptorMirror> OnMirrorRepairDone;

    public void Init(SculptorMirror mirror, HealthEntity healthEntity, string unitID)
    {
        _targetMirror = mirror;

        // Faces left when the mirror's x is smaller than the unit's own x.
        _unitPawnFirstOne.SetFlipLeft(mirror.transform.position.x < transform.position.x, false);
        _unitPawnFirstOne.QueueHealAction();

        // The given health entity is added to the pawn's damage receiver and replaces this
        // controller's own reference, so hits on this unit count against it.
        _unitPawnFirstOne.SetHealthEntity(healthEntity);

        _healthEntity = healthEntity;
        UnitID = unitID;
    }

    public void ResetHealthEntity()
    {
        _unitPawnFirstOne.ResetHealthEntity();
        _healthEntity = null;
    }

    public void HealStateChanged(bool value)
    {
        if (value)
        {
            // The damage receiver is active only while healing, so the unit can be hit only during
            // a repair.
            _repairCoroutine = StartCoroutine(CMirrorRepair());
            _unitPawnFirstOne.SetDamageReceiverEnabled(true);
        }
        else
        {
            StopCoroutine(_repairCoroutine);
            _unitPawnFirstOne.SetDamageReceiverEnabled(false);
        }
    }

    public void AbortHealAndKneel()
    {
        _unitPawnFirstOne.FinishHeal();
        _unitPawnFirstOne.QueueKneel();
    }

    public void FallAndDie()
    {
        Debug.Log("Health entity: " + _healthEntity.gameObject.name);
        _unitPawnFirstOne.Die();
    }

    private IEnumerator CMirrorRepair()
    {
        _targetMirror.SwitchState(SculptorMirror.EMirrorState.Repairing);
        
        bool doneHealing = false;

        // Each tick heals by _mirrorRepairTickValue and then waits _mirrorRepairTickInterval, even
        // after the tick that finishes, so the mirror state changes one interval after the last
        // heal.
        while (!doneHealing)
        {
            doneHealing = _targetMirror.TakeHeal(_mirrorRepairTickValue);
            yield return new WaitForSeconds(_mirrorRepairTickInterval);
        }

        _targetMirror.SwitchState(SculptorMirror.EMirrorState.Nominal);
        OnMirrorRepairDone?.Invoke(_targetMirror);

        // Dissapear calls FinishHeal, which turns off the damage receiver and triggers the
        // stop-heal animation.
        Dissapear();
    }

    private void Dissapear()
    {
        _unitPawnFirstOne.FinishHeal();
    }

    private void OnAnimationCallbackDissapearCompleted()
    {
        // Destroys the whole game object, which ends any coroutine still running on it.
        Destroy(gameObject);
    }

    protected override void Awake()
    {
        base.Awake(); 
        _unitPawnFirstOne = _unitPawn as UnitPawnBossTheFirstOne;
    }
}
