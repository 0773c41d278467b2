/*
 * Reuses the generic popup to announce an item. It shows a single-action popup with the default
 * header and the item's description, then sets the item's icon and name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class NewItemPanel : GenericPopupWindow
    {
        [Header("Item popup")]
        [SerializeField]
        private Image _itemIcon;
        [SerializeField]
        private TextMeshProUGUI _itemName;

        /// <summary>
        /// A null item shows nothing. OK has no callback here, so it only closes the popup.
        /// </summary>
        public void ShowItem(PlayerItemBaseSO item)
        {
            if (item == null)
            {
                return;
            }

            ShowSimple(null, item.DescriptionLocalized, null);

            _itemIcon.sprite = item.Icon;
            _itemName.text = item.NameLocalized;
            _itemName.SetLocalizedFont();
            Show();
        }
    }
}
