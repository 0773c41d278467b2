/*
 * An item slot button that shows an item icon, an optional stack count, and a border whose sprite
 * marks selection or the picked state. Presses come from ButtonExpanded, either as a completed
 * hold or as a normal click. They become Pick or Click depending on the pickable and clickable
 * flags passed to Init. Pick, click and select are raised as events, which ButtonItemPickableGroup
 * relays.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MoonscarsUI
{
    public class ButtonItemPickable : MonoBehaviour
    {
        [SerializeField] protected Image _itemIconImage;
        [SerializeField] protected Image _borderImage;
        [SerializeField] protected ButtonExpanded _buttonComponent;
        [SerializeField] protected GameObject _amountTextBackground;
        [SerializeField] protected TextMeshProUGUI _amountText;

        [Header("Sprites")]
        [SerializeField] protected Sprite _borderSpriteSelected;
        [SerializeField] protected Sprite _borderSpritePicked;

        public event System.Action<ButtonItemPickable> OnButtonItemPicked;
        public event System.Action<ButtonItemPickable> OnButtonItemClicked;
        public event System.Action<ButtonItemPickable> OnButtonItemSelected;

        protected PlayerItemBaseSO _item;
        protected bool _isPicked;
        protected bool _isPickable;
        protected bool _isClickable;
        protected bool _isSelected;

        public PlayerItemBaseSO Item
        {
            get { return _item; }
        }

        public bool IsPicked
        {
            get { return _isPicked; }
        }

        public ButtonExpanded ButtonExpanded
        {
            get { return _buttonComponent; }
        }

        /// <summary>
        /// A null item clears the sprite and makes the icon transparent. When showCount is false,
        /// the amount objects keep whatever state they had before.
        /// </summary>
        public virtual void Init(PlayerItemBaseSO item, bool pickable = false, bool clickable = false, bool showCount = false)
        {
            _item = item;
            _itemIconImage.sprite = item != null ? item.Icon : null;
            _itemIconImage.color = item != null ? Color.white : Color.clear;

            _isPickable = pickable;
            _isClickable = clickable;

            if (showCount)
            {
                if (item != null && item.Stackable)
                {
                    // The count is read from the player's inventory when Init runs, and this class
                    // does not update it afterwards.
                    _amountText.text = PlayerInventory.GetItemAmount(item).ToString();
                    _amountText.gameObject.SetActive(true);
                    _amountTextBackground.SetActive(true);
                }
                else
                {
                    _amountText.gameObject.SetActive(false);
                    _amountTextBackground.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Sets the picked sprite directly, replacing a selected border, then notifies listeners.
        /// </summary>
        public virtual void Pick()
        {
            _isPicked = true;

            _borderImage.sprite = _borderSpritePicked;
            _borderImage.gameObject.SetActive(true);

            if (OnButtonItemPicked != null)
                OnButtonItemPicked.Invoke(this);
        }

        /// <summary>
        /// Hides the border even if the button is still selected, and raises no event.
        /// </summary>
        public virtual void Unpick()
        {
            _isPicked = false;
            _borderImage.gameObject.SetActive(false);
        }

        public virtual void Click()
        {
            OnButtonItemClicked?.Invoke(this);
        }

        public void SetButtonInteractable(bool state)
        {
            _buttonComponent.interactable = state;
        }

        public void SelectButton()
        {
            _buttonComponent.Select();
        }

        /// <summary>
        /// Picked takes priority over selected when both are true.
        /// </summary>
        protected virtual void SetupVisuals()
        {
            if (_isPicked)
            {
                _borderImage.sprite = _borderSpritePicked;
                _borderImage.gameObject.SetActive(true);
            }
            else
            {
                if (_isSelected)
                {
                    _borderImage.sprite = _borderSpriteSelected;
                    _borderImage.gameObject.SetActive(true);
                }
                else
                {
                    _borderImage.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A pickable button picks on its first press, and later presses click only if it is also
        /// clickable. For example, a pickable and clickable button picks first and clicks next; a
        /// pickable-only button does nothing on later presses.
        /// </summary>
        private void OnButtonPressed()
        {
            if (_isPickable && !_isPicked)
                Pick();
            else if (_isClickable)
                Click();
        }

        protected virtual void OnButtonSelected()
        {
            _isSelected = true;

            // A picked border stays as it is when focus arrives.
            if (!_isPicked)
            {
                _borderImage.gameObject.SetActive(true);
                _borderImage.sprite = _borderSpriteSelected;
            }

            if (OnButtonItemSelected != null)
                OnButtonItemSelected.Invoke(this);
        }

        protected virtual void OnButtonDeselected()
        {
            _isSelected = false;

            if (!_isPicked)
                _borderImage.gameObject.SetActive(false);
        }

        private void Awake()
        {
            // IsUsingHold is read once here, and OnDestroy reads it again to remove the same
            // subscription.
            if (_buttonComponent.IsUsingHold)
                _buttonComponent.OnHoldCompleted += OnButtonPressed;
            else
                _buttonComponent.onClick.AddListener(OnButtonPressed);

            _buttonComponent.OnSelected += OnButtonSelected;
            _buttonComponent.OnDeselected += OnButtonDeselected;
        }

        private void OnDestroy()
        {
            if (_buttonComponent.IsUsingHold)
                _buttonComponent.OnHoldCompleted -= OnButtonPressed;
            else
                _buttonComponent.onClick.RemoveListener(OnButtonPressed);

            _buttonComponent.OnSelected -= OnButtonSelected;
            _buttonComponent.OnDeselected -= OnButtonDeselected;
        }
    }
}
