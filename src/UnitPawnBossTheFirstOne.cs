/// <summary>
/// Links the pawn's damage receiver and animator for a unit that heals a mirror. An outside health
/// entity can be added to the damage receiver, and the pawn starts and stops healing and kneels
/// through animator triggers and a bool. The damage receiver object is turned off in Start and
/// again whenever FinishHeal runs.
/// </summary>
public class UnitPawnBossTheFirstOne : UnitPawn
{
    public void SetHealthEntity(HealthEntity healthEntity)
    {
        _damageReceiver.AddHealthEntity(healthEntity);
    }

    public void ResetHealthEntity()
    {
        _damageReceiver.ResetAdditionalHealthEntities();
    }

    public void QueueHealAction()
    {
        _unitAnimatorController.SetTrigger("doStartHeal", true);
    }

    public void FinishHeal()
    {
        _damageReceiver.gameObject.SetActive(false);
        _unitAnimatorController.SetTrigger("doStopHeal", true);
    }

    public void QueueKneel()
    {
        _unitAnimatorController.SetBool("doKneel", true);
    }

    public void SetDamageReceiverEnabled(bool value)
    {
        _damageReceiver.gameObject.SetActive(value);
    }

    public void Die()
    {
        _healthEntity.Die();
    }

    protected override void Start()
    {
        base.Start();
        SetDamageReceiverEnabled(false);
    }
}
