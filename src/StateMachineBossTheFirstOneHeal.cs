using UnityEngine;

/// <summary>
/// Animator state hook that tells the unit on the same GameObject when the heal state starts and
/// ends. The unit is looked up once and cached, and entering or exiting the state calls
/// HealStateChanged with true or false.
/// </summary>
public class StateMachineBossTheFirstOneHeal : StateMachineBehaviour
{
    private UnitControllerBossTheFirstOne _unit;
    private UnitControllerBossTheFirstOne GetUnit(Animator animator)
    {
        if (_unit == null)
        {
            _unit = animator.GetComponent<UnitControllerBossTheFirstOne>();
        }
        return _unit;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        GetUnit(animator).HealStateChanged(true);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        GetUnit(animator).HealStateChanged(false);
    }

}
