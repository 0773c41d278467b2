/*
 * One node of the skill tree: it shows a spell's icon, its upgrade level and its state, and turns
 * button input into OnPressed and OnSelected events. Init must run first; it asks the parent tree
 * for the spell's state, tints the icon (alpha 1 owned, 0.33 available, 0.15 locked), toggles the
 * highlight and lock overlays, and enables holding only for an Available spell when learning mode
 * is on and the spell is affordable. A plain click only gives feedback through a red flash or a
 * system message. A completed hold raises OnPressed, and gaining selection raises OnSelected and
 * shows the border.
 */
using System;
using MoonscarsSkillTree;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class SkillTreeNode : MonoBehaviour
    {
        [SerializeField]
        private PlayerItemSpell         _spell;

        /// <summary>
        /// These are the prerequisite links, exposed through PrevoiusNodes; this class never reads
        /// them itself.
        /// </summary>
        [SerializeField]
        private SkillTreeNode[]         _prevoiusNodes;

        [Space]
        [SerializeField]
        private Image                   _iconImage;

        [SerializeField]
        private Image                   _borderImage;

        [SerializeField]
        private ButtonExpanded          _button;

        [SerializeField]
        private TextMeshProUGUI         _levelText;

        [SerializeField]
        private GameObject              _redFlash;

        [SerializeField]
        private GameObject              _highlight;

        [SerializeField]
        private GameObject              _lockedImage;

        /// <summary>
        /// This flag is exposed through IsStartNode and is not used in this class.
        /// </summary>
        [SerializeField]
        private bool                    _isStartingNode;

        private static readonly Color _ownedColor = new Color(1, 1, 1, 1);
        private static readonly Color _availableColor = new Color(1, 1, 1, 0.33f);
        private static readonly Color _lockedColor = new Color(1, 1, 1, 0.15f);


        public event Action<SkillTreeNode>  OnPressed;

        public event Action<SkillTreeNode>  OnSelected;

        public SkillTreeNode[]  PrevoiusNodes
        {
            get { return _prevoiusNodes; }
        }

        public SkillTreeSO.ESpellState Availability => _state;

        public PlayerItemSpell Spell => _spell;

        public bool IsStartNode => _isStartingNode;

        /// <summary>
        /// Until Init runs, this holds the enum's default value, and OnButtonClick compares against
        /// that value.
        /// </summary>
        private SkillTreeSO.ESpellState _state;
        private bool _learningAvailable;
        private bool _canAfford;

        public void Init(SkillTreeSO parentSkillTree, bool learningMode, bool canAfford)
        {
            _iconImage.sprite = _spell.Icon;

            _learningAvailable = learningMode;
            _canAfford = canAfford;

            // Levels 1 to 3 show as I, II and III, any higher level shows an empty label, and a
            // level of 0 or less hides the label.
            if (_spell.UpgradeLevel > 0)
            {
                _levelText.gameObject.SetActive(true);
                switch (_spell.UpgradeLevel)
                {
                    case 1:
                        _levelText.text = "I";
                        break;

                    case 2:
                        _levelText.text = "II";
                        break;

                    case 3:
                        _levelText.text = "III";
                        break;

                    default:
                        _levelText.text = "";
                        break;
                }
            }
            else
            {
                _levelText.gameObject.SetActive(false);
            }

            // States outside the three cases below leave the icon colour and the hold setting as
            // they were before this call.
            _state = parentSkillTree.GetSpellAvailability(_spell);

            switch (_state)
            {
                case SkillTreeSO.ESpellState.Locked:
                    _iconImage.color = _lockedColor;
                    _button.SetHoldDisabled(true);
                    break;

                case SkillTreeSO.ESpellState.Available:
                    _iconImage.color = _availableColor;
                    _button.SetHoldDisabled(false);
                    break;

                case SkillTreeSO.ESpellState.Owned:
                    _iconImage.color = _ownedColor;
                    _button.SetHoldDisabled(true);
                    break;
            }

            _highlight.SetActive(_state == SkillTreeSO.ESpellState.Available);
            _lockedImage.SetActive(_state == SkillTreeSO.ESpellState.Locked);

            // This runs after the switch so it overrides the Available case: for example, an
            // Available spell with canAfford false ends up with holding disabled.
            if (!_canAfford || !_learningAvailable)
            {
                _button.SetHoldDisabled(true);
            }
        }

        /// <summary>
        /// This shows the border and raises OnSelected directly, without waiting for the button's
        /// own select callback.
        /// </summary>
        public void Select()
        {
            _button.Select();
            _borderImage.gameObject.SetActive(true);

            OnSelected?.Invoke(this);
        }

        public void FlashRed()
        {
            // Nothing in this class deactivates the flash object again.
            _redFlash.SetActive(true);
        }

        private void OnButtonClick()
        {
            // An Owned spell, or an Available one that is learnable and affordable, gets no click
            // feedback; learning happens only through a completed hold.
            if (_state == SkillTreeSO.ESpellState.Locked)
            {
                FlashRed();
            }
            else if (_state == SkillTreeSO.ESpellState.Available)
            {
                // When learning mode is off, the system message takes precedence over the
                // affordability flash.
                if (!_learningAvailable)
                {
                    Singleton<ScreenUIController>.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.SpellFindDarkMirror, _spell.Icon);
                }
                else if(!_canAfford)
                {
                    FlashRed();
                }
            }
        }

        /// <summary>
        /// Init disables holding unless the spell is Available, learnable and affordable, which
        /// limits when this event fires.
        /// </summary>
        private void OnHoldCompleted()
        {
            OnPressed?.Invoke(this);
        }

        private void OnButtonSelect()
        {
            OnSelected?.Invoke(this);
            _borderImage.gameObject.SetActive(true);
        }

        private void OnButtonDeselect()
        {
            _borderImage.gameObject.SetActive(false);
        }

        private void Awake()
        {
            // The null check lets a node without a button exist without errors, and OnDestroy
            // mirrors it when removing the same handlers.
            if (_button != null)
            {
                _button.onClick.AddListener(OnButtonClick);
                _button.OnHoldCompleted += OnHoldCompleted;
                _button.OnSelected += OnButtonSelect;
                _button.OnDeselected += OnButtonDeselect;
            }
        }

        private void OnDestroy()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(OnButtonClick);
                _button.OnHoldCompleted -= OnHoldCompleted;
                _button.OnSelected -= OnButtonSelect;
                _button.OnDeselected -= OnButtonDeselect;
            }
        }

        private void OnDisable()
        {
            // Hiding the border on disable keeps a re-enabled node from showing a stale selection
            // frame.
            if (_borderImage != null)
            {
                _borderImage.gameObject.SetActive(false);
            }
        }
    }
}
