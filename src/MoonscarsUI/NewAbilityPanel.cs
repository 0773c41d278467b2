/*
 * Shows a panel for a newly gained ability, filling the title and instructions from inspector
 * strings for either the gauntlet or the long dash. While shown it locks player controls and
 * selects the close button. Pressing close queues a hide that Update carries out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class NewAbilityPanel : UIView
    {
        [SerializeField]
        private Text _abilityName;
        [SerializeField]
        private Text _instructions;

        [SerializeField]
        private Button _closeButton;

        [Header("Gauntlet")]
        [SerializeField]
        private string _gauntletTitle;
        [SerializeField, TextArea]
        private string _gauntletInstructions;

        
        [Header("Long Dash")]
        [SerializeField]
        private string _longDashTitle;
        [SerializeField, TextArea]
        private string _longDashInstructions;

        /// <summary>
        /// Set by the click handler. Update performs the Hide in the next frame and clears the
        /// flag.
        /// </summary>
        private bool _queueClose = false;

        public void ShowGauntlet()
        {
            _abilityName.text = _gauntletTitle;
            _instructions.text = _gauntletInstructions;


            Show();
        }

        public void ShowLongDash()
        {
            _abilityName.text = _longDashTitle;
            _instructions.text = _longDashInstructions;

            Show();
        }

        private void OnCloseButtonPressed()
        {
            _queueClose = true;
        }

        protected override void Awake()
        {
            base.Awake();
            _closeButton.onClick.AddListener(OnCloseButtonPressed);
        }

        private void Update()
        {
            if (_queueClose)
            {
                _queueClose = false;
                Hide();
            }
        }

        /// <summary>
        /// Each retain pairs with the release in OnDisable. The PlayerInputFacade singleton must
        /// exist, since neither call checks it for null.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            Singleton<PlayerInputFacade>.Instance.RetainLockControls();
            _closeButton.Select();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Singleton<PlayerInputFacade>.Instance.ReleaseLockControls();
        }
    }
}
