/*
 * Shows a gland-gain panel that locks player controls until its close button queues a hide, which
 * Update performs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class NewGlandPanel : UIView
    {
        [SerializeField]
        private Text _glandText;

        [SerializeField]
        private Button _closeButton;

        private bool _queueClose = false;

        /// <summary>
        /// Builds an unlocalized string, so an amount of 3 gives '+3 Glands'.
        /// </summary>
        public void ShowGland(int amount)
        {
            _glandText.text = "+" + amount.ToString() + " Glands";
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
        /// Selects close so it can be pressed straight away.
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
