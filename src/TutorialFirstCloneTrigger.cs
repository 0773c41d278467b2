/*
 * Reports a cloning-machine use to TutorialController when the receiver fires. On Awake, it
 * removes itself once the tutorial stage is at or past CanClone.
 */
using SaveSystem;
using UnityEngine;

public class TutorialFirstCloneTrigger : MonoBehaviour
{
    [SerializeField] TriggerReceiver _trigger = null;

    void OnTriggerSimple()
    {
        TutorialController.Instance.OnCloningMachineUsed();
    }

    void Awake()
    {
        _trigger.OnReceivedTriggerSimple += OnTriggerSimple;

        if(TutorialController.Instance.CurrentStage >= WorldData.ETutorialStage.CanClone)
            Destroy(gameObject);
    }


    private void OnDestroy()
    {
        _trigger.OnReceivedTriggerSimple -= OnTriggerSimple;
    }
}
