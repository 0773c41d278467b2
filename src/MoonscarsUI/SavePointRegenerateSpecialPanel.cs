/*
 * Spends glands to open the special generation screen when the hold-to-confirm button completes.
 * OnEnable refreshes whether the button can be used and shows the current gland count against the
 * cost.
 */
using System;
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
	public class SavePointRegenerateSpecialPanel : MonoBehaviour
	{
		[SerializeField] private ButtonExpanded _button;
		[SerializeField] private TextMeshProUGUI _currentGlandsText;

		/// <summary>
		/// The cost in glands, passed to RemoveGland and shown as the second number of the label.
		/// </summary>
		private int _glandCost = 3;
		private const string _currentGlandsFormat = "UI/SavePointPanel/RegenerateSpecial/Cost";

		public event Action OnOpeningSpecialRegenerationScreen;
		
		private void OnButtonPress()
		{
			// The event is raised before the glands are removed and before the screen is shown.
			OnOpeningSpecialRegenerationScreen?.Invoke();

			PlayerInventory.RemoveGland(_glandCost);
			
			Singleton<ScreenUIController>.Instance.ShowSpecialGeneration();
		}
		
		private void Awake()
		{ 
			_button.OnHoldCompleted += OnButtonPress;
		}

		private void OnDestroy()
		{
			_button.OnHoldCompleted -= OnButtonPress;
		}
		
		private void OnEnable()
		{
			int currentGland = PlayerInventory.GlandsCurrent;
			
			_button.interactable = currentGland >= 3;
			// Argument 0 is the current gland count and argument 1 is the cost, placed after the
			// localized text through the appended "/{1}"; with 5 glands, the label ends in "/3".
			_currentGlandsText.text = string.Format(_currentGlandsFormat.ToLocalized() + "/{1}", currentGland, _glandCost);
			_currentGlandsText.SetLocalizedFont();
		}
	}
}
