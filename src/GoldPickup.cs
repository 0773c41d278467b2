/*
 * Gives currency when a hold interaction completes: it adds the configured amount through
 * PlayerInventory.AddGoldCurrentInstance, plays a sound, posts a system message carrying the
 * amount, and destroys itself. A non-empty GUID ties the pickup to the active save, so a used
 * pickup is removed in Start on later loads.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerTrigger))]
public class GoldPickup : MonoBehaviour
{
    [SerializeField] private int _goldAmount = 20;

    [Header("SFX")]
    [SerializeField] private AudioUIDictionarySO.ESoundType _pickupSound = AudioUIDictionarySO.ESoundType.ItemPickup;

    [SerializeField] private string _guid;
    private PlayerTrigger _trigger;

    public string GUID => _guid;

    private void OnUseAction(PlayerTrigger trigger, PlayerController player)
    {
        PlayerInventory.AddGoldCurrentInstance(_goldAmount);

        UISoundPlayer.PlayUISound(_pickupSound);

        MoonscarsUI.ScreenUIController.Instance.SystemMessageController
            .ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.BPAdded, 
            AssetDatabaseSO.Instance.SystemMessages.IconBP,
            _goldAmount);

        // An empty GUID skips saving, so the default 20-gold pickup respawns every time the scene
        // loads.
        if (!string.IsNullOrEmpty(_guid))
        {
            SaveSystem.SavesHandler.ActiveSave.SetGoldPickupUsed(this);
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
            if (SaveSystem.SavesHandler.ActiveSave.GetIsGoldPickupUsed(this))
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
