/*
 * Registers a fixed array of amulet slot buttons with a ButtonItemPickableGroup in Awake. It
 * re-raises the group's picked and selected events, adding the slot's index to picks. Init fills
 * slot i from PlayerInventory.AmuletsEquipped[i], so that array needs at least as many entries as
 * there are buttons. The other methods forward to the group or change how the first slot navigates
 * to its left.
 */
using System;
using UnityEngine;

namespace MoonscarsUI
{
	public class InventoryAmuletSlotsController : MonoBehaviour
	{
		[SerializeField] private ButtonItemPickableGroup _buttonGroup;
		[SerializeField] private ButtonItemPickable[] _amuletButtons;
		[SerializeField] private GameObject _highlight;

		public event Action<ButtonItemPickable, int> OnSlotPicked;
		public event Action<ButtonItemPickable> OnSlotSelected;

		public void Init()
		{
			PlayerItemAmulet[] amulets = PlayerInventory.AmuletsEquipped;
			for (int i = 0; i < _amuletButtons.Length; i++)
			{
				// Every slot gets the same three flags. Only the amulet differs.
				_amuletButtons[i].Init(amulets[i], true, false, false);
			}
		}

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

		public void SetNavigationLeft(UnityEngine.UI.Selectable target)
		{
			// Navigation is a struct, so it is edited as a copy and must be assigned back to take
			// effect.
			UnityEngine.UI.Navigation navigation = _amuletButtons[0].ButtonExpanded.navigation;

			if (target == null)
			{
				// A null target returns the first slot to automatic navigation.
				navigation.mode = UnityEngine.UI.Navigation.Mode.Automatic;
				_amuletButtons[0].ButtonExpanded.navigation = navigation;
				return;
			}

			navigation.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation.selectOnLeft = target;		
			// This needs at least two slot buttons. Right always points to the second slot.
			navigation.selectOnRight = _amuletButtons[1].ButtonExpanded;
			// Explicit mode keeps only the neighbours set here, so up and down are copied from
			// what the button currently finds.
			navigation.selectOnDown = _amuletButtons[0].ButtonExpanded.FindSelectableOnDown();
			navigation.selectOnUp = _amuletButtons[0].ButtonExpanded.FindSelectableOnUp();
			_amuletButtons[0].ButtonExpanded.navigation = navigation;
		}

		private void OnButtonSlotPicked(ButtonItemPickable button)
		{
			// The index comes from the group's own ordering, which follows the registration order
			// in Awake.
			OnSlotPicked?.Invoke(button, _buttonGroup.GetButtonIndex(button));
		}	
		
		private void OnButtonSlotSelected(ButtonItemPickable button)
		{
			OnSlotSelected?.Invoke(button);
		}

		private void Awake()
		{
			for (int i = 0; i < _amuletButtons.Length; i++)
			{
				_buttonGroup.Register(_amuletButtons[i]);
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
