/*
 * Lets the hurt sound be swapped at runtime; Awake stores the serialized sound so ResetHitSound
 * can restore it.
 */
using UnityEngine;

public class DamageReceiverBossIrma : DamageReceiverDoppelganger
{
    private string _defaultHurtSound;

    public void OverrideHitSound(string soundID)
    {
        _soundID = soundID;
    }

    public void ResetHitSound()
    {
        _soundID = _defaultHurtSound;
    }

    protected override void Awake()
    {
        base.Awake();

        _defaultHurtSound = _soundID;
    }
}
