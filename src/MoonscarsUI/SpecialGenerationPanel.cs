using UnityEngine;

namespace MoonscarsUI
{
    /// <summary>
    /// Offers the clone's special weapon: each time the panel opens it rolls one weapon per option
    /// button, and picking one gives it to the clone and closes the panel. There is no cancel; a
    /// weapon has to be chosen.
    /// </summary>
    public class SpecialGenerationPanel : UIView
    {
        [SerializeField] private ButtonItemPickable[] _options = default;
        [SerializeField] private InventoryItemDetailView _itemDetail = default;

        [Header("SFX")]
        [SerializeField] private AudioUIDictionarySO.ESoundType _openSound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _pickSound;

        private PlayerItemWeapon[] _weapons;

        /// <summary>
        /// An option whose roll found no weapon shows an empty, non-interactable slot.
        /// </summary>
        private void Init()
        {
            _weapons = PlayerInventory.GenerateRandomWeaponOptions(_options.Length);
            _overrideSelectable = null;

            for (int i = 0; i < _options.Length; i++)
            {
                PlayerItemWeapon weapon = _weapons[i];
                _options[i].Init(weapon, false, true, false);
                _options[i].SetButtonInteractable(weapon != null);

                if (weapon != null && _overrideSelectable == null)
                {
                    _overrideSelectable = _options[i].ButtonExpanded;
                }
            }

            if (_itemDetail != null)
            {
                _itemDetail.Init(null);
            }
        }

        private void OnOptionSelected(ButtonItemPickable option)
        {
            if (_itemDetail != null)
            {
                _itemDetail.Init(option.Item);
            }
        }

        private void OnOptionClicked(ButtonItemPickable option)
        {
            PlayerItemWeapon weapon = option.Item as PlayerItemWeapon;
            if (weapon == null)
            {
                return;
            }

            PlayerInventory.AssignWeaponClone(weapon);
            UISoundPlayer.PlayUISound(_pickSound);
            Hide();
        }

        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < _options.Length; i++)
            {
                _options[i].OnButtonItemClicked += OnOptionClicked;
                _options[i].OnButtonItemSelected += OnOptionSelected;
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < _options.Length; i++)
            {
                if (_options[i] != null)
                {
                    _options[i].OnButtonItemClicked -= OnOptionClicked;
                    _options[i].OnButtonItemSelected -= OnOptionSelected;
                }
            }
        }

        protected override void OnEnable()
        {
            // Rolled before the base enable, which selects the first weapon.
            Init();

            base.OnEnable();

            // Paired with the release in OnDisable; player controls stay locked while choosing.
            Singleton<PlayerInputFacade>.Instance.RetainLockControls();

            UISoundPlayer.PlayUISound(_openSound);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            Singleton<PlayerInputFacade>.Instance.ReleaseLockControlsDelayed();
        }
    }
}
