/*
 * Manages the fixed row of equipped spell slot buttons. Init fills each button from
 * PlayerInventory.SpellsEquipped by position. Picks and selections from the button group are
 * forwarded to listeners, picks together with the slot index used for equipping.
 * SetNavigationRight rewires only the second slot so that moving right enters the item grid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class InventorySpellSlotsController : MonoBehaviour
    {
        [SerializeField] private ButtonItemPickableGroup _buttonGroup;
        /// <summary>
        /// Slot i shows SpellsEquipped[i], so SpellsEquipped needs at least as many entries as this
        /// array.
        /// </summary>
        [SerializeField] private ButtonItemPickable[] _spellButtons;
        [SerializeField] private GameObject _highlight;
        
        public event Action<ButtonItemPickable, int> OnSlotPicked;
        public event Action<ButtonItemPickable> OnSlotSelected;
        
        public void Init()
        {
            var spellsEquipped = PlayerInventory.SpellsEquipped;
            for (int i = 0; i < _spellButtons.Length; i++)
            {
                _spellButtons[i].Init(spellsEquipped[i], true);
            }
        }
        /// <summary>
        /// The highlight is shown only when the caller asks for it, which is while a slot is
        /// awaited.
        /// </summary>
        public void SetButtonsInteractable(bool state, bool highlightVisible)
        {
            _buttonGroup.SetButtonsInteractable(state);
            _highlight.SetActive(highlightVisible);
        }
        public void SelectFirst()
        {
            _buttonGroup.SelectFirst();
        }
        public void ResetPickedButtons()
        {
            _buttonGroup.ResetPickedButtons();
        }
        /// <summary>
        /// A null target restores automatic navigation. Otherwise explicit mode needs every
        /// direction set: left goes to the first slot, up and down copy what automatic lookup
        /// finds, and right goes to the grid target. At least two slot buttons are required.
        /// </summary>
        public void SetNavigationRight(Selectable target)
        {
            var secondSpellNav = _spellButtons[1].ButtonExpanded.navigation;
            if (target == null)
            {
                secondSpellNav.mode = Navigation.Mode.Automatic;
                _spellButtons[1].ButtonExpanded.navigation = secondSpellNav;
                return;
            }
            
            secondSpellNav.mode = Navigation.Mode.Explicit;
            secondSpellNav.selectOnLeft = _spellButtons[0].ButtonExpanded;
            secondSpellNav.selectOnDown = _spellButtons[1].ButtonExpanded.FindSelectableOnDown();
            secondSpellNav.selectOnUp = _spellButtons[1].ButtonExpanded.FindSelectableOnUp();
            secondSpellNav.selectOnRight = target;
            _spellButtons[1].ButtonExpanded.navigation = secondSpellNav;
        }

        private void OnButtonSlotPicked(ButtonItemPickable button)
        {
            // The index comes from the group's registration order, which Awake sets to array
            // order.
            OnSlotPicked?.Invoke(button, _buttonGroup.GetButtonIndex(button));
        }
        
        private void OnButtonSlotSelected(ButtonItemPickable button)
        {
            OnSlotSelected?.Invoke(button);
        }

        private void Awake()
        {
            for (int i = 0; i < _spellButtons.Length; i++)
            {
                _buttonGroup.Register(_spellButtons[i]);
            }

            _buttonGroup.OnButtonItemPicked += OnButtonSlotPicked;
            _buttonGroup.OnButtonItemSelected += OnButtonSlotSelected;
        }

        private void OnDestroy()
        {
            _buttonGroup.OnButtonItemPicked -= OnButtonSlotPicked;
            _buttonGroup.OnButtonItemSelected -= OnButtonSlotSelected;
        }
    }
}
