/*
 * Places a single inventory item in the world and gives it to the player when a hold interaction
 * completes, with an optional system message and new-item popup. Awake filters out pickups that
 * should not exist: a required global flag that is missing or false, a GUID already marked used in
 * the active save, or an item the player already owns unless that check is disabled. Pickups
 * flagged as moonhunger-dependant register with ItemPickupManager in Start and unregister when
 * destroyed.
 */
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PlayerTrigger))]
public class ItemPickup : MonoBehaviour
{
    [SerializeField] private PlayerItemBaseSO _item;
    [SerializeField] private bool _dontCheckItemOwnership;
    [SerializeField] private bool _showSystemMessage = true;
    [SerializeField] private bool _showPopup = true;

    [Space]
    [SerializeField] private bool _checkMoonhunger;
    [SerializeField] private bool _requiredMoonhunger;

    [SerializeField] private string _flagCheck;
    [SerializeField] private string _guid;

    [Header("SFX")]
    [SerializeField] private AudioUIDictionarySO.ESoundType _pickupSound = AudioUIDictionarySO.ESoundType.ItemPickup;

    private PlayerTrigger _trigger;

    public string GUID => _guid;
    public bool IsMoonhungerDependant => _checkMoonhunger;
    public bool RequiredMoonhunger => _requiredMoonhunger;

    /// <summary>
    /// Editor helper that copies the item's icon onto the SpriteRenderer; it does nothing when no
    /// item is assigned.
    /// </summary>
    [ContextMenu("Apply Item icon")]
    private void ApplyItemIcon()
    {
        if(_item != null)
        {
            GetComponent<SpriteRenderer>().sprite = _item.Icon;
        }
    }

    [ContextMenu("Show Popup")]
    private void ShowPopup()
    {
        MoonscarsUI.ScreenUIController.Instance.ShowNewItem(_item);
    }

    private void OnUseAction(PlayerTrigger trigger, PlayerController player)
    {
        PlayerInventory.AddItemToInventory(
                _item,
                false,
                1
            );

        UISoundPlayer.PlayUISound(_pickupSound);

        if (_showSystemMessage)
        {
            MoonscarsUI.ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.ItemAdded, _item.Icon, _item.NameLocalized);
        }

        if (_showPopup)
        {
            MoonscarsUI.ScreenUIController.Instance.ShowNewItem(_item);
        }

        if(!string.IsNullOrEmpty(_guid))
        {
            SaveSystem.SavesHandler.ActiveSave.SetItemPikcupUsed(this);
        }

        Destroy(gameObject);
    }

    private void Awake()
    {
        _trigger = GetComponent<PlayerTrigger>();
        _trigger.OnHoldPerformed += OnUseAction;

        if (!string.IsNullOrEmpty(_flagCheck))
        {
            // A null result and a stored false are both treated as not met, so the pickup is
            // removed in either case.
            bool? value = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_flagCheck);
            if(!value.HasValue || !value.Value)
            {
                Destroy(gameObject);
                return;
            }
        }

        if (!string.IsNullOrEmpty(_guid))
        {
            if (SaveSystem.SavesHandler.ActiveSave.GetIsItemPickupUsed(this))
            {
                Destroy(gameObject);
                return;
            }
        }

        // Ownership is checked last, so a pickup without a GUID still disappears once the item is
        // in the inventory.
        if (!_dontCheckItemOwnership)
        {
            if (PlayerInventory.IsItemOwned(_item))
            {
                Destroy(gameObject);
                return;
            }
        }
    }

    private void Start()
    {
        if (_checkMoonhunger)
        {
            ItemPickupManager.Instance.RegisterMoonhungerDependantItem(this);
        }
    }


    private void OnDestroy()
    {
        _trigger.OnHoldPerformed -= OnUseAction;

        if (_checkMoonhunger)
        {
            ItemPickupManager manager = ItemPickupManager.Instance;
            // Unity's overloaded null check also catches a manager that has already been
            // destroyed, as during scene teardown.
            if (manager != null)
            {
                manager.UnregisterMoonhungerDependantItem(this);
            }
        }
    }
}
