/*
 * Shows an item's icon in a HUD slot, and subclasses extend Init.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class ItemHUD : MonoBehaviour
    {
        [SerializeField]
        protected Image _icon;

        protected PlayerItemBaseSO _targetItem;

        public PlayerItemBaseSO Target => _targetItem;

        /// <summary>
        /// A null target clears the sprite and makes the icon fully transparent, leaving the slot
        /// empty.
        /// </summary>
        public virtual void Init(PlayerItemBaseSO target)
        {
            _targetItem = target;
            _icon.sprite = target != null ? target.Icon : null;
            _icon.color = target != null ? Color.white : Color.clear;
        }
    }
}
