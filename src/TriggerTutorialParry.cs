/*
 * Marks the parry tutorial as unlocked in the active save when a player enters, then removes
 * itself. Start removes it immediately when the save already has the flag set.
 */
using SaveSystem;
using UnityEngine;

public class TriggerTutorialParry : MonoBehaviour
{
    [SerializeField] PlayerTrigger _trigger = null;

    void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        SavesHandler.ActiveSave.PlayerData.TutorialParryUnlocked = true;

        Destroy(gameObject); // Doing this so the other player doesn't also trigger it
    }

    void Awake()
    {
        _trigger.OnPlayerEnter += OnPlayerEnter;
    }

    void Start()
    {
        if(SavesHandler.ActiveSave.PlayerData.TutorialParryUnlocked)
            Destroy(gameObject);
    }

    private void OnDestroy()
    {
        _trigger.OnPlayerEnter -= OnPlayerEnter;
    }
}
