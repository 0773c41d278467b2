/*
 * Announces a stat upgrade by activating the one text object that matches the upgrade type. It
 * then shows itself and locks controls until the close button queues a hide.
 */
using static Constants.Progression;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class NewBonusPanel : UIView
    {
        [SerializeField] private GameObject _damageText;
        [SerializeField] private GameObject _healthText;
        [SerializeField] private GameObject _manaText;

        [SerializeField]
        private Button _closeButton;

        private bool _queueClose = false;

        /// <summary>
        /// Each text is set separately, so a type other than damage, health or mana leaves all
        /// three off.
        /// </summary>
        public void ShowBonus(EPlayerUpgradeTypes upgradeType)
        {
            _damageText.SetActive(upgradeType == EPlayerUpgradeTypes.Damage);
            _healthText.SetActive(upgradeType == EPlayerUpgradeTypes.Health);
            _manaText.SetActive(upgradeType == EPlayerUpgradeTypes.Mana);
            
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

        /// <summary>
        /// The hide is moved out of the click callback into the next Update.
        /// </summary>
        private void Update()
        {
            if (_queueClose)
            {
                _queueClose = false;
                Hide();
            }
        }

        /// <summary>
        /// Controls stay locked from enable to disable.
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
