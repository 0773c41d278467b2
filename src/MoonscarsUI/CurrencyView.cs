/*
 * Shows the player's bone powder and gland counts and an arrow that marks the current
 * reinforcement type, all read from PlayerInventory. OnEnable fills every label from the current
 * inventory values, then subscribes to the inventory's change events, and OnDisable removes those
 * subscriptions. The bone powder label is fed from gold values.
 */
using TMPro;
using UnityEngine;
using SaveSystem;

namespace MoonscarsUI
{
    public class CurrencyView : UIView
    {
        [SerializeField]
        private TextMeshProUGUI _bonePowderText;
        [SerializeField]
        private GameObject      _bonePowderArrow;
        [SerializeField]
        private TextMeshProUGUI _glandsText;
        [SerializeField]
        private GameObject      _glandsArrow;

        [SerializeField]
        private GameObject      _glandsParent;

        /// <summary>
        /// Gold change events drive the bone powder label.
        /// </summary>
        private void OnGoldChanged(int amount)
        {
            _bonePowderText.text = amount.ToString();
        }

        /// <summary>
        /// The previous count is ignored; only the new amount is shown.
        /// </summary>
        private void OnGlandsChanged(int previous, int amount)
        {
            _glandsText.text = amount.ToString();
        }

        /// <summary>
        /// At most one arrow is lit, and a type that matches neither value hides both.
        /// </summary>
        private void OnReinforcementChanged(WorldData.EReinforcementType newType)
        {
            _bonePowderArrow.SetActive(newType == WorldData.EReinforcementType.BonePowder);
            _glandsArrow.SetActive(newType == WorldData.EReinforcementType.Gland);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The handlers only fire on later changes, so without this snapshot the labels would
            // keep whatever values they had when the view was last enabled.
            _bonePowderText.text = PlayerInventory.GoldCurrent.ToString();    
            _glandsText.text = PlayerInventory.GlandsCurrent.ToString();

            // Gland visibility is read once per enable and is not tracked while the view stays
            // open.
            _glandsParent.SetActive(Singleton<TutorialController>.Instance.CurrencyGlandsVisible);

            WorldData.EReinforcementType reinforcementType = PlayerInventory.ReinforcementTypeCurrent;
            _bonePowderArrow.SetActive(reinforcementType == WorldData.EReinforcementType.BonePowder);
            _glandsArrow.SetActive(reinforcementType == WorldData.EReinforcementType.Gland);

            // Subscribing here and unsubscribing in OnDisable means a hidden view does not update,
            // and re-enabling does not stack duplicate handlers.
            PlayerInventory.OnGoldCurrentChanged += OnGoldChanged;
            PlayerInventory.OnGlandsCurrentChanged += OnGlandsChanged;
            PlayerInventory.OnReinforcementUpdated += OnReinforcementChanged;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            PlayerInventory.OnGoldCurrentChanged -= OnGoldChanged;
            PlayerInventory.OnGlandsCurrentChanged -= OnGlandsChanged;
            PlayerInventory.OnReinforcementUpdated -= OnReinforcementChanged;
        }
    }
}
