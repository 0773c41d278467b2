/*
 * Drives a tabbed character screen over four panels (inventory, skill tree, map, options), showing
 * at most one at a time. SetCategory hides the panel that was showing and shows the new one with
 * its toggle on. Left and right input cycle through the tabs and wrap at both ends, except during
 * the spell-learning tutorial stage. OnEnable locks player controls, reopens the remembered tab
 * (or the skill tree in learning-spells mode) and subscribes to UI input; OnDisable reverses each
 * step. Closing runs AttemptHide as the callback of a zero-length input disable, and the tutorial
 * can refuse the close with a popup that leads to the skill tree.
 */
using SaveSystem;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
	public class CharacterMenuController : UIView
	{
		[SerializeField] private InventoryController _inventoryController;
		[SerializeField] private SkillTreeController _skillTreeController;

		[SerializeField] private UIView _mapController;

		[SerializeField] private UIView _optionsMenuController;

		[Header("Category Selection")]
		[SerializeField] private KeyImagePlatformSpecific _categoryLeftKeyImage;
		[SerializeField] private KeyImagePlatformSpecific _categoryRightKeyImage;

		[SerializeField] private Toggle _inventoryToggle;
		[SerializeField] private Toggle _skillTreeToggle;
		[SerializeField] private Toggle _mapToggle;
		[SerializeField] private Toggle _menuToggle;

		[Header("SFX")]
		[SerializeField] private AudioUIDictionarySO.ESoundType _openSound;
		[SerializeField] private AudioUIDictionarySO.ESoundType _closeSound;
		[SerializeField] private AudioUIDictionarySO.ESoundType _categorySound;

		private ECategory _selectedCategory;
		/// <summary>
		/// Starts at Inventory, so the first open shows the inventory. After that it holds
		/// whichever tab was open when the screen last closed.
		/// </summary>
		private ECategory _lastCategory = ECategory.Inventory;

		public bool IsLearningSpellsMode { get; set; }

		public enum ECategory
		{
			None,
			Inventory,
			SkillTree,
			Map,
			Menu,
		}

		public event Action OnCharacterScreenHidden;

		/// <summary>
		/// During the spell-learning stage, a popup appears after the generic input lock ends;
		/// closing that popup switches to the skill tree.
		/// </summary>
		public void ShowAsTutorial()
		{
			Show(false);

			if (Singleton<TutorialController>.Instance.CurrentStage == WorldData.ETutorialStage.SpellLearning)
			{
				Singleton<ScreenUIController>.Instance.DisableInputTemporarily(Constants.UI.InputLockTimeGeneric, () => 
				{
					Singleton<ScreenUIController>.Instance.TutorialUIController.ShowPopupBurst(OnTutorialBurstPopupClosed);
				});
			}
		}

		public void CategoryLeft()
		{
			UISoundPlayer.PlayUISound(_categorySound);
			_categoryLeftKeyImage.AnimateHighlight(0.15f);

			if (Singleton<TutorialController>.Instance.CurrentStage == WorldData.ETutorialStage.SpellLearning)
			{
				return;
			}

			// This uses enum arithmetic. SkillTree (2) minus 1 gives Inventory (1), but Inventory
			// minus 1 would give None, so Inventory wraps to Menu instead.
			if (_selectedCategory != ECategory.Inventory)
			{
				SetCategory(_selectedCategory - 1);
			}
			else
			{
				SetCategory(ECategory.Menu);
			}
		}

		public void CategoryRight()
		{
			UISoundPlayer.PlayUISound(_categorySound);
			_categoryRightKeyImage.AnimateHighlight(0.15f);

			if (Singleton<TutorialController>.Instance.CurrentStage == WorldData.ETutorialStage.SpellLearning)
			{
				return;
			}

			// Menu (4) plus 1 would give 5, which is outside the enum, so Menu wraps to Inventory.
			if (_selectedCategory != ECategory.Menu)
			{
				SetCategory(_selectedCategory + 1);
			}
			else
			{
				SetCategory(ECategory.Inventory);
			}
		}

		public void SetCategory(ECategory category)
		{
			// When OnDisable calls this with None, the tab that was open stays here, and the next
			// OnEnable reopens it. Passing the current category hides that panel and then shows it
			// again.
			_lastCategory = _selectedCategory;
			_selectedCategory = category;

			if (_lastCategory == ECategory.Inventory)
			{
				_inventoryController.Hide(false);
			}
			else if (_lastCategory == ECategory.SkillTree)
			{
				_skillTreeController.Hide(false);
			}
			else if (_lastCategory == ECategory.Map)
			{
				_mapController.Hide(false);
			}
			else if (_lastCategory == ECategory.Menu)
			{
				_optionsMenuController.Hide(false);
			}

			if (_selectedCategory == ECategory.Inventory)
			{
				_inventoryController.Show(false);
				_inventoryToggle.isOn = true;
			}
			else if (_selectedCategory == ECategory.SkillTree)
			{
				_skillTreeController.Show(false);
				_skillTreeToggle.isOn = true;
			}
			else if (_selectedCategory == ECategory.Map)
			{
				_mapController.Show(false);
				_mapToggle.isOn = true;
			}
			else if (_selectedCategory == ECategory.Menu)
			{
				_optionsMenuController.Show(false);
				_menuToggle.isOn = true;
			}
			
			// Turning each toggle's GameObject off and back on runs its disable and enable
			// callbacks again. All four end up active.
			_inventoryToggle.gameObject.SetActive(false);
	        _mapToggle.gameObject.SetActive(false);
	        _menuToggle.gameObject.SetActive(false);
	        _skillTreeToggle.gameObject.SetActive(false);

			_inventoryToggle.gameObject.SetActive(true);
	        _mapToggle.gameObject.SetActive(true);
	        _menuToggle.gameObject.SetActive(true);
	        _skillTreeToggle.gameObject.SetActive(true);
		}

		private void AttemptHide()
		{
			// While the tutorial restricts closing, the popup is shown instead. Its close handler
			// moves to the skill tree.
			if (Singleton<TutorialController>.Instance.CloseCharacterMenuRestricted == false)
			{
				Hide(false);

				OnCharacterScreenHidden?.Invoke();
			}
			else
			{			
				Singleton<ScreenUIController>.Instance.TutorialUIController.ShowPopupBurst(OnTutorialBurstPopupClosed);
			}
		} 

		private void OnTutorialBurstPopupClosed()
		{
			// The skill tree must be showing before its default entry can be selected.
			if (_selectedCategory != ECategory.SkillTree)
			{
				SetCategory(ECategory.SkillTree);
			}

			_skillTreeController.SelectDefault();
		}

		private void OnCancelInput()
		{
			if (GenericPopupWindow.IsAnyActive)
			{
				return;
			}

			if (Singleton<ScreenUIController>.Instance.IsInputDisabled)
			{
				return;
			}

			// With a zero duration, AttemptHide runs as the callback of the input disable.
			Singleton<ScreenUIController>.Instance.DisableInputTemporarily(0.0f, AttemptHide);
		}

		private void OnMapInput()
		{
			// The map button does nothing on PC. On other platforms it opens the map, or closes
			// the whole screen if the map is already open.
			if (PlayerInputNewUniversal.Instance.CurrentPlatform == Constants.EPlatform.PC)
			{
				return;
			}

			if (GenericPopupWindow.IsAnyActive)
			{
				return;
			}

			if (Singleton<ScreenUIController>.Instance.IsInputDisabled)
			{
				return;
			}

			if (Singleton<TutorialController>.Instance.CurrentStage == WorldData.ETutorialStage.SpellLearning)
			{
				return;
			}

			if (_selectedCategory == ECategory.Map)
			{
				OnCancelInput();
			}
			else
			{
				SetCategory(ECategory.Map);
			}
		}

		private void OnCategoryLeftInput()
		{
			if (GenericPopupWindow.IsAnyActive)
			{
				return;
			}

			if (Singleton<ScreenUIController>.Instance.IsInputDisabled)
			{
				return;
			}

			CategoryLeft();
		}

		private void OnCategoryRightInput()
		{
			if (GenericPopupWindow.IsAnyActive)
			{
				return;
			}

			if (Singleton<ScreenUIController>.Instance.IsInputDisabled)
			{
				return;
			}

			CategoryRight();
		}

		protected override void Awake()
		{		
			base.Awake();

			// All tabs start hidden so only the first SetCategory decides what shows.
			_inventoryController.Hide(true);
			_skillTreeController.Hide(true);
			_mapController.Hide(true);
			_optionsMenuController.Hide(true);
		} 

		protected override void OnEnable()
		{
			base.OnEnable();

			Singleton<PlayerInputFacade>.Instance.RetainLockControls();

			// Learning-spells mode forces the skill tree and ignores the remembered tab.
			SetCategory(IsLearningSpellsMode ? ECategory.SkillTree : _lastCategory);

			Singleton<PlayerInputNewUI>.Instance.OnCancelPressed += OnCancelInput;
			Singleton<PlayerInputNewUI>.Instance.OnInventoryPressed += OnCancelInput;
			Singleton<PlayerInputNewUI>.Instance.OnMapPressed += OnMapInput;
			Singleton<PlayerInputNewUI>.Instance.OnCategoryLeftPressed += OnCategoryLeftInput;
			Singleton<PlayerInputNewUI>.Instance.OnCategoryRightPressed += OnCategoryRightInput;

			UISoundPlayer.PlayUISound(_openSound);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// None hides the open panel, shows nothing, and stores that panel's category for the
			// next open.
			SetCategory(ECategory.None);
			
			// Learning-spells mode lasts for one opening only.
			IsLearningSpellsMode = false;

			Singleton<PlayerInputFacade>.Instance.ReleaseLockControls();

			Singleton<PlayerInputNewUI>.Instance.OnCancelPressed -= OnCancelInput;
			Singleton<PlayerInputNewUI>.Instance.OnInventoryPressed -= OnCancelInput;
			Singleton<PlayerInputNewUI>.Instance.OnMapPressed -= OnMapInput;
			Singleton<PlayerInputNewUI>.Instance.OnCategoryLeftPressed -= OnCategoryLeftInput;
			Singleton<PlayerInputNewUI>.Instance.OnCategoryRightPressed -= OnCategoryRightInput;

			UISoundPlayer.PlayUISound(_closeSound);
		}

		private void Update()
		{
		}
	}
}
