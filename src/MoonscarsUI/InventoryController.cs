/*
 * Drives the inventory screen. It switches the item grid between the spell, amulet and story
 * categories, and runs a small state machine that equips a spell or amulet either by picking an
 * inventory item and then a slot, or a slot and then an item. Awake wires the child controllers'
 * picked, selected and clicked events to handlers here. Each handler reads _state, calls
 * PlayerInventory, re-initialises the affected slot row and returns to EState.None through
 * SetState, which decides which panels are interactable and where selection lands. A category
 * change rebuilds the grid first and only then re-links slot navigation to the new grid buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class InventoryController : UIView
    {
        /// <summary>
        /// The values are distinct bit flags, but this class only ever uses them one at a time;
        /// None maps to the Hidden item category.
        /// </summary>
        public enum ECategory
        {
            None = 0x0,
            Spells = 0x1,
            Amulets = 0x2,
            Story = 0x4
        }

        /// <summary>
        /// The InventoryToSlot states mean an inventory item was picked first and a slot is
        /// awaited. The SlotFromInventory states mean a slot was picked first and an inventory item
        /// is awaited.
        /// </summary>
        enum EState
        {
            None,
            SpellInventoryToSlot,
            SpellSlotFromInventory,
            AmuletInventoryToSlot,
            AmuletSlotFromInventory
        }

        [SerializeField] private InventoryGridController _inventoryGridController;
        [SerializeField] private InventorySpellSlotsController _inventorySpellSlotsController;
        [SerializeField] private InventoryWeaponSlotController _inventoryWeaponSlotController;
        [SerializeField] private InventoryAmuletSlotsController _inventoryAmuletSlotsController;
        [SerializeField] private InventoryItemDetailView _inventoryItemDetailView;

        [Header("Category Select")]
        [SerializeField] private KeyImagePlatformSpecific _categoryLeftKeyImage;
        [SerializeField] private KeyImagePlatformSpecific _categoryRightKeyImage;
        [SerializeField] private Toggle _spellsToggle;
        [SerializeField] private Toggle _amuletsToggle;
        [SerializeField] private Toggle _storyToggle;
        [SerializeField] private GameObject _unequipHint;

        [Header("SFX")]
        [SerializeField] private AudioUIDictionarySO.ESoundType _categorySound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _amuletPickSound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _amuletEquipSound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _spellPickSound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _spellEquipSound;

        /// <summary>
        /// Kept while the view is disabled, so OnEnable reopens on the last category shown.
        /// </summary>
        private ECategory _selectedCategory = ECategory.Spells;
        private EState _state;
        /// <summary>
        /// Inventory button chosen first in an InventoryToSlot state; read when the slot is picked
        /// and cleared on return to None.
        /// </summary>
        private ButtonItemPickable _inventoryButtonPicked;
        /// <summary>
        /// Last button any panel reported as selected; the alternate input uses it to unequip.
        /// </summary>
        private ButtonItemPickable _buttonSelected;
        /// <summary>
        /// Slot index remembered during SpellSlotFromInventory until an inventory item is picked;
        /// _amuletSlotPicked does the same for amulets.
        /// </summary>
        private int _spellSlotPicked;
        private int _amuletSlotPicked;
        
        private const string kInputLB = "UILB";
        private const string kInputRB = "UIRB";
        
        /// <summary>
        /// Turns on the matching toggle and rebuilds the grid with items of the mapped category. It
        /// then points the edge navigation of the spell, amulet and weapon slots at grid buttons.
        /// An empty grid yields null targets, which those setters turn into automatic navigation.
        /// None or any other value shows the Hidden category and leaves the toggles unchanged.
        /// </summary>
        public void SetCategory(ECategory category)
        {
            _selectedCategory = category;

            PlayerItemBaseSO.EPlayerItemCategory playerCategory;
            switch (category)
            {
                case ECategory.Spells:
                    playerCategory = PlayerItemBaseSO.EPlayerItemCategory.Spell;
                    _spellsToggle.isOn = true;
                    break;
                case ECategory.Amulets:
                    playerCategory = PlayerItemBaseSO.EPlayerItemCategory.Amulet;
                    _amuletsToggle.isOn = true;
                    break;
                case ECategory.Story:
                    playerCategory = PlayerItemBaseSO.EPlayerItemCategory.StoryItem;
                    _storyToggle.isOn = true;
                    break;
                default:
                case ECategory.None:
                    playerCategory = PlayerItemBaseSO.EPlayerItemCategory.Hidden;
                    break;
            }
            
            // Clearing is needed first because PopulateTable only appends buttons; without it the
            // previous category's buttons would remain.
            _inventoryGridController.ClearContents();
            _inventoryGridController.PopulateTable(playerCategory);
            
            // Must follow PopulateTable, because the targets are picked from the newly built grid
            // buttons.
            _inventorySpellSlotsController.SetNavigationRight(_inventoryGridController.GetTargetNavigation(Constants.EDirection2D.Left));
            _inventoryAmuletSlotsController.SetNavigationLeft(_inventoryGridController.GetTargetNavigation(Constants.EDirection2D.Right));
            _inventoryWeaponSlotController.SetNavigationDown(_inventoryGridController.GetTargetNavigation(Constants.EDirection2D.Up));
        }
        
        /// <summary>
        /// Cycles Spells to Story to Amulets to Spells. If None is selected, no case matches and
        /// only the sound and highlight play.
        /// </summary>
        public void CategoryLeft()
        {
            UISoundPlayer.PlayUISound(_categorySound);
            _categoryLeftKeyImage.AnimateHighlight(0.15f);
            
            switch (_selectedCategory)
            {
                case ECategory.Spells:
                    SetCategory(ECategory.Story);
                    break;
                case ECategory.Amulets:
                    SetCategory(ECategory.Spells);
                    break;
                case ECategory.Story:
                    SetCategory(ECategory.Amulets);
                    break;
            }
        }

        /// <summary>
        /// Cycles the other way: Spells to Amulets to Story to Spells.
        /// </summary>
        public void CategoryRight()
        {
            UISoundPlayer.PlayUISound(_categorySound);
            _categoryRightKeyImage.AnimateHighlight(0.15f);
            
            switch (_selectedCategory)
            {
                case ECategory.Spells:
                    SetCategory(ECategory.Amulets);
                    break;
                case ECategory.Amulets:
                    SetCategory(ECategory.Story);
                    break;
                case ECategory.Story:
                    SetCategory(ECategory.Spells);
                    break;
            }
        }
        
        /// <summary>
        /// Sets interactability, slot highlights and selection for the target state. Slot-first
        /// states also force the matching category, so the grid lists only items that can fill the
        /// slot. Item-first states lock every panel except the matching slot row.
        /// </summary>
        private void SetState(EState state)
        {
            switch (state)
            {
                case EState.None:
                    _inventoryGridController.SetButtonsInteractable(true);
                    _inventorySpellSlotsController.SetButtonsInteractable(true, false);
                    _inventoryWeaponSlotController.SetButtonsInteractable(true);
                    _inventoryAmuletSlotsController.SetButtonsInteractable(true, false);
                    
                    _inventoryGridController.ResetPickedButtons();
                    _inventorySpellSlotsController.ResetPickedButtons();
                    _inventoryAmuletSlotsController.ResetPickedButtons();
                    
                    // _state still holds the previous state here. Leaving a slot-first pick
                    // reselects that slot row; every other case reselects the grid.
                    if (_state == EState.SpellSlotFromInventory)
                    {
                        _inventorySpellSlotsController.SelectFirst();
                    }
                    else if (_state == EState.AmuletSlotFromInventory)
                    {
                        _inventoryAmuletSlotsController.SelectFirst();
                    }
                    else
                    {
                        _inventoryGridController.SelectFirst();
                    }

                    _inventoryButtonPicked = null;
                    break;

                case EState.SpellInventoryToSlot:
                    _inventoryGridController.SetButtonsInteractable(false);
                    // The second argument shows the slot highlight while a slot is awaited.
                    _inventorySpellSlotsController.SetButtonsInteractable(true, true);
                    _inventoryWeaponSlotController.SetButtonsInteractable(false);
                    _inventoryAmuletSlotsController.SetButtonsInteractable(false, false);
                    
                    _inventorySpellSlotsController.SelectFirst();
                    break;

                case EState.SpellSlotFromInventory:
                    // SetCategory rebuilds the grid before it is made interactable and selected.
                    SetCategory(ECategory.Spells);
                    _inventoryGridController.SetButtonsInteractable(true);
                    _inventorySpellSlotsController.SetButtonsInteractable(false, false);
                    _inventoryWeaponSlotController.SetButtonsInteractable(false);
                    _inventoryAmuletSlotsController.SetButtonsInteractable(false, false);
                    
                    _inventoryGridController.SelectFirst();
                    break;

                case EState.AmuletInventoryToSlot:
                    _inventoryGridController.SetButtonsInteractable(false);
                    _inventorySpellSlotsController.SetButtonsInteractable(false, false);
                    _inventoryWeaponSlotController.SetButtonsInteractable(false);
                    _inventoryAmuletSlotsController.SetButtonsInteractable(true, true);
                    
                    _inventoryAmuletSlotsController.SelectFirst();
                    break;

                case EState.AmuletSlotFromInventory:
                    SetCategory(ECategory.Amulets);
                    _inventoryGridController.SetButtonsInteractable(true);
                    _inventorySpellSlotsController.SetButtonsInteractable(false, false);
                    _inventoryWeaponSlotController.SetButtonsInteractable(false);
                    _inventoryAmuletSlotsController.SetButtonsInteractable(false, false);
                    
                    _inventoryGridController.SelectFirst();
                    break;
            }

            // Assigned last so the None branch can compare against the previous state.
            _state = state;
        }
        
        /// <summary>
        /// In None, picking a spell or amulet starts an item-first pick; other categories only hide
        /// the unequip hint. In a slot-first state, the item is equipped into the remembered slot
        /// if its type fits. Either way the slot row is refreshed and the state returns to None.
        /// Grid picks in item-first states match no case and are ignored.
        /// </summary>
        private void OnInventoryItemPicked(ButtonItemPickable button)
        {
            switch (_state)
            {
                case EState.None:
                    if (button.Item.Category == PlayerItemBaseSO.EPlayerItemCategory.Spell)
                    {
                        _inventoryButtonPicked = button;
                        SetState(EState.SpellInventoryToSlot);
                        UISoundPlayer.PlayUISound(_spellPickSound);
                        
                    }
                    else if (button.Item.Category == PlayerItemBaseSO.EPlayerItemCategory.Amulet)
                    {
                        _inventoryButtonPicked = button;
                        SetState(EState.AmuletInventoryToSlot);
                        UISoundPlayer.PlayUISound(_amuletPickSound);
                    }
                    _unequipHint.SetActive(false);
                    break;
                    
                case EState.SpellSlotFromInventory:
                    // A non-spell item gives null, which skips the equip but still ends the pick.
                    var spellFromInventory = button.Item as PlayerItemSpell;
                    if (spellFromInventory != null)
                    {
                        PlayerInventory.EquipSpell(spellFromInventory, _spellSlotPicked);
                        UISoundPlayer.PlayUISound(_spellEquipSound);
                    }
                    _inventorySpellSlotsController.Init();
                    SetState(EState.None);
                    break;
                
                case EState.AmuletSlotFromInventory:
                    var amuletFromInventory = button.Item as PlayerItemAmulet;
                    if (amuletFromInventory != null)
                    {
                        PlayerInventory.EquipAmulet(amuletFromInventory, _amuletSlotPicked);
                        UISoundPlayer.PlayUISound(_amuletEquipSound);
                    }
                    _inventoryAmuletSlotsController.Init();
                    SetState(EState.None);
                    break;
            }
        }
        
        /// <summary>
        /// When idle, a slot pick remembers the index and waits for an inventory item. In
        /// SpellInventoryToSlot, the earlier item is equipped at the index reported by the slot
        /// controller. Picks in any other state are ignored.
        /// </summary>
        private void OnSpellSlotPicked(ButtonItemPickable button, int index)
        {
            switch (_state)
            {
                case EState.None:
                    _spellSlotPicked = index;
                    SetState(EState.SpellSlotFromInventory);
                    UISoundPlayer.PlayUISound(_spellPickSound);
                    break;

                case EState.SpellInventoryToSlot:
                    var spellFromInventory = _inventoryButtonPicked.Item as PlayerItemSpell;
                    if (spellFromInventory != null)
                    {
                        PlayerInventory.EquipSpell(spellFromInventory, index);
                        UISoundPlayer.PlayUISound(_spellEquipSound);
                    }
                    _inventorySpellSlotsController.Init();
                    SetState(EState.None);
                    break;
            }
        }
        
        /// <summary>
        /// Same flow as the spell handler, applied to the amulet slots and amulet items.
        /// </summary>
        private void OnAmuletSlotPicked(ButtonItemPickable button, int index)
        {
            switch (_state)
            {
                case EState.None:
                    _amuletSlotPicked = index;
                    SetState(EState.AmuletSlotFromInventory);
                    UISoundPlayer.PlayUISound(_amuletPickSound);
                    break;
                
                case EState.AmuletInventoryToSlot:
                    var amuletFromInventory = _inventoryButtonPicked.Item as PlayerItemAmulet;
                    if (amuletFromInventory != null)
                    {
                        PlayerInventory.EquipAmulet(amuletFromInventory, index);
                        UISoundPlayer.PlayUISound(_amuletEquipSound);
                    }
                    _inventoryAmuletSlotsController.Init();
                    SetState(EState.None);
                    break;
            }
        }
        
        /// <summary>
        /// Updates the detail view for every selection, including slots with no item. The unequip
        /// hint shows only while idle and only for a spell or amulet that is currently equipped.
        /// </summary>
        private void OnButtonItemSelected(ButtonItemPickable button)
        {
            var item = button.Item;
            _inventoryItemDetailView.Init(item);
            _buttonSelected = button;

            if (item == null)
            {
                _unequipHint.SetActive(false);
                return;
            }
                
            if (_state == EState.None)
            {
                if (item.Category == PlayerItemBaseSO.EPlayerItemCategory.Amulet)
                {
                    _unequipHint.SetActive(PlayerInventory.IsAmuletEquipped(item as PlayerItemAmulet));
                }
                else if (item.Category == PlayerItemBaseSO.EPlayerItemCategory.Spell)
                {
                    _unequipHint.SetActive(PlayerInventory.IsSpellEquipped(item as PlayerItemSpell));
                }
                else
                {
                    _unequipHint.SetActive(false);
                }
            }
            else
            {
                _unequipHint.SetActive(false);
            }
        }
        
        /// <summary>
        /// Only consumables that report themselves usable are used; clicks on other item types do
        /// nothing.
        /// </summary>
        private void OnButtonItemClicked(ButtonItemPickable button)
        {
            var item = button.Item as PlayerItemConsumable;
            if (item != null && item.GetIsUsable())
            {
                PlayerInventory.UseConsumable(item);
            }
        }

        /// <summary>
        /// Category switching is blocked while any popup is open or while screen input is disabled.
        /// </summary>
        private void OnSubCategoryLeftInput()
        {
            if (GenericPopupWindow.IsAnyActive)
                return;

            if (Singleton<ScreenUIController>.Instance.IsInputDisabled)
                return;

            CategoryLeft();
        }

        private void OnSubCategoryRightInput()
        {
            if (GenericPopupWindow.IsAnyActive)
                return;

            if (Singleton<ScreenUIController>.Instance.IsInputDisabled)
                return;

            CategoryRight();
        }
        
        /// <summary>
        /// Unequips the selected spell or amulet if it is equipped, then refreshes that slot row
        /// and hides the hint. It does nothing during a pick, or when no button or an empty button
        /// is selected.
        /// </summary>
        private void OnInputAlternate()
        {
            if (_state != EState.None)
                return;

            if (_buttonSelected == null)
                return;

            if (_buttonSelected.Item == null)
                return;
                
            if (_buttonSelected.Item.Category == PlayerItemBaseSO.EPlayerItemCategory.Amulet)
            {
                var amulet = _buttonSelected.Item as PlayerItemAmulet;
                if (PlayerInventory.IsAmuletEquipped(amulet))
                {
                    PlayerInventory.UnequipAmulet(amulet);
                    _inventoryAmuletSlotsController.Init();
                    _unequipHint.SetActive(false);
                }
            }
            else if (_buttonSelected.Item.Category == PlayerItemBaseSO.EPlayerItemCategory.Spell)
            {
                var spell = _buttonSelected.Item as PlayerItemSpell;
                if (PlayerInventory.IsSpellEquipped(spell))
                {
                    PlayerInventory.UnequipSpell(spell);
                    _inventorySpellSlotsController.Init();
                    _unequipHint.SetActive(false);
                }
            }
        }

        /// <summary>
        /// These subscriptions last for the object's lifetime and are removed in OnDestroy. The
        /// weapon slot reports only selection, so it cannot start a pick.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _inventoryGridController.OnItemPicked += OnInventoryItemPicked;
            _inventoryGridController.OnItemSelected += OnButtonItemSelected;
            _inventoryGridController.OnItemClicked += OnButtonItemClicked;
            _inventorySpellSlotsController.OnSlotPicked += OnSpellSlotPicked;
            _inventorySpellSlotsController.OnSlotSelected += OnButtonItemSelected;
            _inventoryWeaponSlotController.OnSlotSelected += OnButtonItemSelected;
            _inventoryAmuletSlotsController.OnSlotPicked += OnAmuletSlotPicked;
            _inventoryAmuletSlotsController.OnSlotSelected += OnButtonItemSelected;
        }
        
        private void OnDestroy()
        {
            _inventoryGridController.OnItemPicked -= OnInventoryItemPicked;
            _inventoryGridController.OnItemSelected -= OnButtonItemSelected;
            _inventoryGridController.OnItemClicked -= OnButtonItemClicked;
            _inventorySpellSlotsController.OnSlotPicked -= OnSpellSlotPicked;
            _inventorySpellSlotsController.OnSlotSelected -= OnButtonItemSelected;
            _inventoryWeaponSlotController.OnSlotSelected -= OnButtonItemSelected;
            _inventoryAmuletSlotsController.OnSlotPicked -= OnAmuletSlotPicked;
            _inventoryAmuletSlotsController.OnSlotSelected -= OnButtonItemSelected;
        }

        /// <summary>
        /// On the first open ever, sets the tutorial flag, locks input briefly, then shows the
        /// inventory tutorial popup and selects the first grid button when the popup closes.
        /// </summary>
        private void Start()
        {
            TutorialController tutorial = Singleton<TutorialController>.Instance;
            
            if (!tutorial.InventoryFirstTimeOpened)
            {
                tutorial.InventoryFirstTimeOpened = true;

                Singleton<ScreenUIController>.Instance.DisableInputTemporarily(Constants.UI.InputLockTimeGeneric, () =>
                {
                    Singleton<ScreenUIController>.Instance.TutorialUIController.ShowPopupInventory(() =>
                    {
                        _inventoryGridController.SelectFirst();
                    });
                });
            }
        }

        /// <summary>
        /// Each enable rebuilds the grid and every slot row from the current inventory and resets
        /// to None before subscribing to input.
        /// </summary>
        protected override void OnEnable()
        {
            SetCategory(_selectedCategory);
            _inventorySpellSlotsController.Init();
            _inventoryWeaponSlotController.Init();
            _inventoryAmuletSlotsController.Init();
            SetState(EState.None);

            Singleton<PlayerInputNewUI>.Instance.OnSubCategoryLeftPressed += OnSubCategoryLeftInput;
            Singleton<PlayerInputNewUI>.Instance.OnSubCategoryRightPressed += OnSubCategoryRightInput;
            Singleton<PlayerInputNewUI>.Instance.OnAlternatePressed += OnInputAlternate;
        }

        /// <summary>
        /// Resetting the state drops any half-finished pick. The grid is cleared because OnEnable
        /// rebuilds it.
        /// </summary>
        protected override void OnDisable()
        {
            SetState(EState.None);
            _inventoryGridController.ClearContents();
            _buttonSelected = null;
            
            Singleton<PlayerInputNewUI>.Instance.OnSubCategoryLeftPressed -= OnSubCategoryLeftInput;
            Singleton<PlayerInputNewUI>.Instance.OnSubCategoryRightPressed -= OnSubCategoryRightInput;
            Singleton<PlayerInputNewUI>.Instance.OnAlternatePressed -= OnInputAlternate;
        }

        void Update()
        {
           
        }
    }
}
