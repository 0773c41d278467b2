/*
 * Adds a configured number of glands to the player inventory when a hold interaction completes,
 * plays a sound, shows a system message with the gland icon and amount, then removes itself. With
 * a GUID set, the use is stored in the active save, and Start destroys the pickup on later loads.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerTrigger))]
public class GlandPickup : MonoBehaviour
{
    [SerializeField] private int _glandAmount = 1;
    [Header("SFX")]
    [SerializeField] private AudioUIDictionarySO.ESoundType _pickupSound = AudioUIDictionarySO.ESoundType.ItemPickup;

    [SerializeField] private string _guid;

    private PlayerTrigger _trigger;
    public string GUID => _guid;

    private void OnUseAction(PlayerTrigger trigger, PlayerController player)
    {
        // The same field feeds the inventory and the message, so with the default of 1 both add
        // and report 1.
        PlayerInventory.AddGlands(_glandAmount);

        UISoundPlayer.PlayUISound(_pickupSound);

        MoonscarsUI.ScreenUIController.Instance.SystemMessageController.
            ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.GlandsAdded,
            AssetDatabaseSO.Instance.SystemMessages.IconGland,
            _glandAmount);

        if (!string.IsNullOrEmpty(_guid))
        {
            SaveSystem.SavesHandler.ActiveSave.SetGlandPickupUsed(this);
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
        if (!string.IsNullOrEmpty(_guid))
        {
            if (SaveSystem.SavesHandler.ActiveSave.GetIsGlandPickupUsed(this))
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
