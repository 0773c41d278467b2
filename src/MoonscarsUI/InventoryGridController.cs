/*
 * Builds a scrollable grid of buttons for owned items of one category, six per row, and relays
 * picked, selected and clicked events from its button group to listeners. _buttons keeps creation
 * order, which is also the grid order used for navigation targets and scroll position.
 * PopulateTable only appends, so ClearContents has to run before it when the category changes. It
 * also listens to PlayerInventory.OnConsumableUsed to refresh or remove the button of a consumed
 * item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class InventoryGridController : MonoBehaviour
    {
        /// <summary>
        /// Buttons per row, so index / 6 is the row: indices 0 to 5 are row 0 and 6 to 11 are row
        /// 1.
        /// </summary>
        private const int k_itemsInLine = 6;
        
        [SerializeField] private ButtonItemPickableGroup _buttonGroup;
        [SerializeField] private RectTransform _contentParent;
        [SerializeField] private ButtonItemPickable _buttonItemPrefab;
        [SerializeField] private Scrollbar _scrollBar;
        
        private List<ButtonItemPickable> _buttons = new List<ButtonItemPickable>();
        
        public event Action<ButtonItemPickable> OnItemPicked;
        public event Action<ButtonItemPickable> OnItemSelected;
        public event Action<ButtonItemPickable> OnItemClicked;
        /// <summary>
        /// Adds a button for each owned item of the given category, in ItemsOwning's enumeration
        /// order; the int value of each pair is not read here. Spells, weapons and amulets are
        /// flagged as magical and consumables as consumable.
        /// </summary>
        public void PopulateTable(PlayerItemBaseSO.EPlayerItemCategory category)
        {
            var items = PlayerInventory.ItemsOwning;
            foreach (KeyValuePair<PlayerItemBaseSO, int> pair in items)
            {
                var item = pair.Key;
                if (item.Category == category)
                {
                    var instance = Instantiate(_buttonItemPrefab, Vector3.zero, Quaternion.identity, _contentParent);

                    var isMagical = item is PlayerItemSpell || item is PlayerItemWeapon || item is PlayerItemAmulet;
                    var isConsumable = item is PlayerItemConsumable;
                    instance.Init(item, isMagical, isConsumable, true);
                    
                    _buttons.Add(instance);
                    _buttonGroup.Register(instance);
                }
            }
            
            _buttonGroup.SelectFirst();
        }
        public void ClearContents()
        {
            // Walks backwards because RemoveButton removes entries from _buttons during the loop.
            for (int i = _buttons.Count - 1; i >= 0; i--)
            {
                RemoveButton(_buttons[i]);
            }
        }
        public void SetButtonsInteractable(bool state)
        {
            _buttonGroup.SetButtonsInteractable(state);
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
        /// Chooses the grid button a neighbouring panel should move to. Left gives the first button
        /// of the middle row, and Right gives that row's last button, or the final button if the
        /// row is short. Up gives index 3, or the last button if there are fewer. Down gives the
        /// middle button. Example with 14 buttons: 14/2 = 7, 7/6*6 = 6, so Left is index 6 and
        /// Right is 6+5 = 11. With 8 buttons Right is min(11, 7) = 7.
        /// </summary>
        public Selectable GetTargetNavigation(Constants.EDirection2D direction)
        {
            if (_buttons.Count == 0)
                return null;
            
            if (direction == Constants.EDirection2D.Left)
            {
                int index = _buttons.Count / 2;
                index /= k_itemsInLine;
                index *= k_itemsInLine;
                
                return _buttons[index].ButtonExpanded;
            }
            
            if (direction == Constants.EDirection2D.Right)
            {
                int index = _buttons.Count / 2;
                index /= k_itemsInLine;
                index *= k_itemsInLine;
                index += (k_itemsInLine - 1);
                index = Mathf.Min(index, _buttons.Count - 1);
                
                return _buttons[index].ButtonExpanded;
            }
            
            if (direction == Constants.EDirection2D.Up)
            {
                int index = 3;
                index = Mathf.Min(index, _buttons.Count - 1);
                return _buttons[index].ButtonExpanded;
            }
            
            if (direction == Constants.EDirection2D.Down)
                return _buttons[_buttons.Count / 2].ButtonExpanded;
            
            return null;
        }

        private void RemoveButton(ButtonItemPickable button)
        {
            _buttonGroup.Unregister(button);
            _buttons.Remove(button);
            Destroy(button.gameObject);
        }
        
        private void OnButtonItemPicked(ButtonItemPickable button)
        {
            OnItemPicked?.Invoke(button);
        }

        private void OnButtonItemSelected(ButtonItemPickable button)
        {
            // Maps the selected row to the scrollbar: row 0 goes to 1 and the last row to 0. The
            // lerp from -0.1 to 1.1 followed by the clamp pushes the end rows fully to 0 or 1.
            // Example: 18 buttons gives maxRow 2; index 7 is row 1, progress 0.5, and the lerp
            // gives 0.5. A single row always gives 1.
            int row = _buttons.IndexOf(button) / k_itemsInLine;
            int maxRow = (_buttons.Count - 1) / k_itemsInLine;
            float progress = maxRow > 0 ? 1f - (float) row / (float) maxRow : 1f;
            progress = Mathf.Clamp01(Mathf.Lerp(-0.1f, 1.1f, progress));
            _scrollBar.value = progress;
            
            OnItemSelected?.Invoke(button);
        }

        private void OnButtonItemClicked(ButtonItemPickable button)
        {
            OnItemClicked?.Invoke(button);
        }
        
        /// <summary>
        /// Loops backwards since a button may be removed. A consumable that is still owned has its
        /// button re-initialised; one that is no longer owned has its button removed.
        /// </summary>
        private void OnConsumableUsed(PlayerItemConsumable item)
        {
            for (int i = _buttons.Count - 1; i >= 0; i--)
            {
                var button = _buttons[i];
                if (button.Item == item)
                {
                    if (PlayerInventory.IsItemOwned(item))
                    {
                        button.Init(item, false, true, true);
                    }
                    else
                    {
                        RemoveButton(button);
                    }
                }
            }
        }

        private void Awake()
        {
            _buttonGroup.OnButtonItemPicked += OnButtonItemPicked;
            _buttonGroup.OnButtonItemSelected += OnButtonItemSelected;
            _buttonGroup.OnButtonItemClicked += OnButtonItemClicked;
            PlayerInventory.OnConsumableUsed += OnConsumableUsed;
        }

        private void OnDestroy()
        {
            _buttonGroup.OnButtonItemPicked -= OnButtonItemPicked;
            _buttonGroup.OnButtonItemSelected -= OnButtonItemSelected;
            _buttonGroup.OnButtonItemClicked -= OnButtonItemClicked;
            PlayerInventory.OnConsumableUsed -= OnConsumableUsed;
        }
    }
}
