/*
 * Turns a destroySelf behaviour message into a deferred death: the message only sets a flag, and
 * the next Update clears it and calls Die on the health entity.
 */
using UnityEngine;

public class UnitControllerBossWanda2Skin : UnitController
{
    private const string k_destroyMessage = "destroySelf";
    
    private bool _queueDie;

    protected override void OnBehaviourMessage(string message)
    {
        base.OnBehaviourMessage(message);

        if (message == k_destroyMessage)
        {
            _queueDie = true;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (_queueDie)
        {
            _queueDie = false;
            _healthEntity.Die();
        }
    }

}
