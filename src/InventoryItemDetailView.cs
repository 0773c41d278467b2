/*
 * Fills an inventory detail panel with an item's localized name and description. The equipped
 * marker is shown only when the item is a spell or amulet that the player inventory reports as
 * equipped. A null item clears both texts and hides the marker.
 */
using UnityEngine;
using TMPro;

public class InventoryItemDetailView : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _itemName;
    [SerializeField]
    private TextMeshProUGUI _itemDescription;
    [SerializeField]
    private GameObject _equippedFlag;

    public void Init(PlayerItemBaseSO item)
    {
        if (item != null)
        {
            _itemName.text = item.NameLocalized;
            // The font is refreshed after each text change to match the localized text.
            _itemName.SetLocalizedFont();
            _itemDescription.text = item.DescriptionLocalized;
            _itemDescription.SetLocalizedFont();

            bool isEquipped = false;
            PlayerItemSpell playerItemSpell = item as PlayerItemSpell;
            if (playerItemSpell != null)
            {
                isEquipped = PlayerInventory.IsSpellEquipped(playerItemSpell);
            }
            else
            {
                // Items that are neither spells nor amulets are never shown as equipped.
                PlayerItemAmulet playerItemAmulet = item as PlayerItemAmulet;
                if (playerItemAmulet != null)
                {
                    isEquipped = PlayerInventory.IsAmuletEquipped(playerItemAmulet);
                }
            }

            _equippedFlag.SetActive(isEquipped);
        }
        else
        {
            _itemName.text = "";
            _itemDescription.text = "";
            _equippedFlag.SetActive(false);
        }
    }
}
