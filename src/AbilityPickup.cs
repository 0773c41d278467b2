/*
 * Grants movement abilities when the player completes a hold interaction on the required
 * PlayerTrigger, then removes itself. At Start it also removes itself if the active save already
 * records the matching upgrade. Both flags may be set, in which case one pickup unlocks both.
 */
using UnityEngine;
using static Constants.Progression;

[RequireComponent(typeof(PlayerTrigger))]
public class AbilityPickup : MonoBehaviour
{
    [SerializeField] private bool _isGauntlet;
    [SerializeField] private bool _isLongDash;

    private PlayerTrigger _trigger;

    private void OnUseAction(PlayerTrigger trigger, PlayerController player)
    {
        if(_isGauntlet)
        {
            PlayerPawn.UnlockGauntlet();
        }
        if(_isLongDash)
        {
            PlayerPawn.UnlockLongDash();
        }

        Destroy(gameObject);
    }

    private void Awake()
    {
        _trigger = GetComponent<PlayerTrigger>();
        _trigger.OnHoldPerformed += OnUseAction;
    }

    private void Start()
    {
        if (_isGauntlet)
        {
            // The early return skips the long-dash check once destruction is already queued.
            if (SaveSystem.SavesHandler.ActiveSave.PlayerData.Upgrade_Gauntlet)
            {
                Destroy(gameObject);
                return;
            }
        }
        if(_isLongDash)
        {
            if(SaveSystem.SavesHandler.ActiveSave.PlayerData.Upgrade_LongDash)
            {
                Destroy(gameObject);
            }
        }
    }

    private void OnDestroy()
    {
        _trigger.OnHoldPerformed -= OnUseAction;
    }
}
