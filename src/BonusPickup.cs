/*
 * Applies one permanent stat bonus, chosen in the inspector, when the player completes a hold
 * interaction on the assigned trigger. Damage and health go through save data, and any other type
 * unlocks a mana block. Each branch plays the pickup sound and opens a popup whose body key
 * matches the bonus. A non-empty GUID makes the pickup persistent: using it records it in the
 * active save, and Start removes it on later loads.
 */
using MoonscarsUI;
using UnityEngine;
using UnityEngine.UI;
using static Constants.Progression;

public class BonusPickup : MonoBehaviour
{
    [Header("SFX")]
    [SerializeField] private AudioUIDictionarySO.ESoundType _pickupSound = AudioUIDictionarySO.ESoundType.ItemPickup;

    /// <summary>
    /// The trigger is assigned in the inspector rather than fetched, so it must be set before Awake
    /// subscribes to it.
    /// </summary>
    [SerializeField] private PlayerTrigger _trigger;
    [SerializeField] private EPlayerUpgradeTypes _upgradeType;
    [SerializeField] private string _guid;
    public string GUID => _guid;

    private void OnUseAction(PlayerTrigger trigger, PlayerController player)
    {
        if (_upgradeType == EPlayerUpgradeTypes.Damage)
        {
            SaveSystem.SavesHandler.ActiveSave.PlayerData.AddCollectibleDamageBonus();

            UISoundPlayer.PlayUISound(_pickupSound);

            Singleton<ScreenUIController>.Instance.ShowGenericPopupWindowSimple("UI/Announcements/UpgradePopup_Head", "UI/Announcements/UpgradeDamage", OnPopupYes);
        }
        else if (_upgradeType == EPlayerUpgradeTypes.Health)
        {
            SaveSystem.SavesHandler.ActiveSave.PlayerData.AddCollectibleHealthBonus();

            UISoundPlayer.PlayUISound(_pickupSound);

            Singleton<ScreenUIController>.Instance.ShowGenericPopupWindowSimple("UI/Announcements/UpgradePopup_Head", "UI/Announcements/UpgradeHealth", OnPopupYes);
        }
        else
        {
            PlayerInventory.UnlockManaBlock();

            UISoundPlayer.PlayUISound(_pickupSound);

            Singleton<ScreenUIController>.Instance.ShowGenericPopupWindowSimple("UI/Announcements/UpgradePopup_Head", "UI/Announcements/UpgradeMana", OnPopupYes);
        }

        if (!string.IsNullOrEmpty(_guid))
        {
            SaveSystem.SavesHandler.ActiveSave.SetBonusPickupUsed(this);
        }

        Destroy(gameObject);
    }

    private void OnPopupYes()
    {
        if(!string.IsNullOrEmpty("_popupResult"))
        {
            SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag("_popupResult", true);
        }
    }

    private void Awake()
    {
        _trigger.OnHoldPerformed += OnUseAction;
    }

    private void Start()
    {
        // Without a GUID the pickup is never recorded, so it reappears on each load.
        if (!string.IsNullOrEmpty(_guid))
        {
            if (SaveSystem.SavesHandler.ActiveSave.GetIsBonusPickupUsed(this))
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
