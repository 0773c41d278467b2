/*
 * Shows the single weapon slot from PlayerInventory.CloneWeapon and forwards its selection events.
 * It raises no pick event, so the weapon cannot be swapped from this screen. SetNavigationDown
 * links the slot down into the item grid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class InventoryWeaponSlotController : MonoBehaviour
    {
        [SerializeField] private ButtonItemPickableGroup _buttonGroup;
        [SerializeField] private ButtonItemPickable _weaponSlot;
        
        public event Action<ButtonItemPickable> OnSlotSelected;
        
        public void Init()
        {
            _weaponSlot.Init(PlayerInventory.CloneWeapon);
        }
        public void SetButtonsInteractable(bool state)
        {
            _buttonGroup.SetButtonsInteractable(state);
        }
        /// <summary>
        /// A null target restores automatic navigation. Otherwise explicit mode needs every
        /// direction set, so left, right and up copy what automatic lookup finds and down points at
        /// the grid button.
        /// </summary>
        public void SetNavigationDown(Selectable target)
        {
            var weaponNavigation = _weaponSlot.ButtonExpanded.navigation;
            if (target == null)
            {
                weaponNavigation.mode = Navigation.Mode.Automatic;
                _weaponSlot.ButtonExpanded.navigation = weaponNavigation;
                return;
            }
            
            weaponNavigation.mode = Navigation.Mode.Explicit;
            weaponNavigation.selectOnDown = target;
            weaponNavigation.selectOnLeft = _weaponSlot.ButtonExpanded.FindSelectableOnLeft();
            weaponNavigation.selectOnRight = _weaponSlot.ButtonExpanded.FindSelectableOnRight();
            weaponNavigation.selectOnUp = _weaponSlot.ButtonExpanded.FindSelectableOnUp();
            _weaponSlot.ButtonExpanded.navigation = weaponNavigation;
        }
        
        private void OnButtonSlotSelected(ButtonItemPickable button)
        {
            OnSlotSelected?.Invoke(button);
        }

        private void Awake()
        {
            _buttonGroup.Register(_weaponSlot);
            _buttonGroup.OnButtonItemSelected += OnButtonSlotSelected;
        }
        
        private void OnDestroy()
        {
            _buttonGroup.OnButtonItemSelected -= OnButtonSlotSelected;
        }
    }
}
