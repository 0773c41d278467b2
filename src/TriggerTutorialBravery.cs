/*
 * Queues the bravery tutorial when a player enters during the WaitForBravery stage, then removes
 * itself either way. Start removes it up front once the stage is past Echoes, relying on the
 * enum's declaration order.
 */
using SaveSystem;
using UnityEngine;

public class TriggerTutorialBravery : MonoBehaviour
{
    [SerializeField] PlayerTrigger _trigger = null;

    void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        if(TutorialController.Instance.CurrentStage == WorldData.ETutorialStage.WaitForBravery)
            TutorialController.Instance.QueueBraveryTutorial(player);

        Destroy(gameObject); // Doing this so the other player doesn't also trigger it
    }

    void Awake()
    {
        _trigger.OnPlayerEnter += OnPlayerEnter;
    }

    void Start()
    {
        if(TutorialController.Instance.CurrentStage > WorldData.ETutorialStage.Echoes)
            Destroy(gameObject);
    }

    private void OnDestroy()
    {
        _trigger.OnPlayerEnter -= OnPlayerEnter;
    }
}
