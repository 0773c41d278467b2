/*
 * Shows the equipped weapon's icon and hides the whole object when there is none.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class ItemHUDWeapon : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        private PlayerItemWeapon _item;

        /// <summary>
        /// Passing null deactivates this GameObject, and a later non-null Init reactivates it.
        /// </summary>
        public void Init(PlayerItemWeapon item)
        {
            _item = item;
            _image.sprite = item != null ? item.Icon : null;
            gameObject.SetActive(item != null);
        }
    }
}
