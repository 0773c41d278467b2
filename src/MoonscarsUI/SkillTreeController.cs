/*
 * A skill tree screen that owns a spells view, a buffs view, an upgrades view and a description
 * panel. Awake routes node selection from the spells and buffs views into OnNodeSelected, which
 * fills the name, an "owned gold/cost" line and the description from the node's spell; OnDestroy
 * removes those handlers. SelectDefault passes default focus to the view for the current category,
 * which starts as Spells.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Toggle = UnityEngine.UI.Toggle;

namespace MoonscarsUI
{
    public class SkillTreeController : UIView
    {
        public enum ECategory
        {
            /// <summary>
            /// Giving None the value 0 makes it the default value of the enum.
            /// </summary>
            None = 0,
            Spells,
            Buffs,
            Upgrades
        }

        [SerializeField]
        private SkillTreeCategoryManager _spellsView;

        [SerializeField]
        private SkillTreeCategoryManager      _buffsView;

        [SerializeField]
        private UIView      _upgradesView;

        [SerializeField]
        private Toggle _spellsToggle;

        [SerializeField]
        private Toggle      _buffsToggle;

        [SerializeField]
        private Toggle      _upgradesToggle;

        [Header("Description")]
        [SerializeField]
        private TextMeshProUGUI _itemName;

        [SerializeField]
        private TextMeshProUGUI _itemCost;

        [SerializeField]
        private TextMeshProUGUI _itemDetails;

        [Header("SFX")]
        [SerializeField]
        private AudioUIDictionarySO.ESoundType _categorySound;

        /// <summary>
        /// Nothing shown here changes this field after initialization, so SelectDefault always
        /// targets the spells view.
        /// </summary>
        private ECategory _currentCategory = ECategory.Spells;

        private const string kInputLB = "UILB";
        private const string kInputRB = "UIRB";

        /// <summary>
        /// For Upgrades or None, no element is selected.
        /// </summary>
        public void SelectDefault()
        {
            if (_currentCategory == ECategory.Spells)
            {
                _spellsView.SelectDefault();
            }
            else if (_currentCategory == ECategory.Buffs)
            {
                _buffsView.SelectDefault();
            }
        }

        /// <summary>
        /// This reads node.Spell directly, so a node must have a spell assigned.
        /// </summary>
        private void OnNodeSelected(SkillTreeNode node)
        {
            var item = node.Spell;
            _itemName.text = item.NameLocalized;
            _itemName.SetLocalizedFont();

            // For example, 120 gold and a cost of 300 produce "120/300"; the gold value is
            // captured at selection time and is not refreshed if gold changes while the node stays
            // selected.
            _itemCost.text = string.Format("{0}/{1}", PlayerInventory.GoldCurrent.ToString(), item.ShopCost.ToString());
            _itemCost.SetLocalizedFont();

            _itemDetails.text = item.DescriptionLocalized;
            _itemDetails.SetLocalizedFont();
        }

        protected override void Awake()
        {
            base.Awake();
            // Both the spells and buffs views feed the description panel.
            _spellsView.OnNodeSelectedEvent += OnNodeSelected;
            _buffsView.OnNodeSelectedEvent += OnNodeSelected;
        }

        private void OnDestroy()
        {
            // Mirrors the subscriptions in Awake so the views do not keep calling into a
            // destroyed controller.
            _spellsView.OnNodeSelectedEvent -= OnNodeSelected;
            _buffsView.OnNodeSelectedEvent -= OnNodeSelected;
        }

        /// <summary>
        /// These overrides only defer to the UIView base behaviour.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        private void Update()
        {
        }
    }
}
