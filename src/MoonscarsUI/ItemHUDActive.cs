/*
 * Extends the item slot for spells. Each frame it sets a cooldown overlay fill and re-checks
 * whether the spell has both mana and a ready cooldown. The icon tint follows mana alone, while
 * the ready animation, darkness overlay and ready sound change only when the combined availability
 * flips. A static inventory event for failed spell use shows the not-ready indicator and plays the
 * fail sound for the matching spell.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class ItemHUDActive : ItemHUD
    {
        [SerializeField]
        private Image _timeCooldownImage;
        [SerializeField]
        private Color _noManaColor = Color.blue;

        [SerializeField]
        protected GameObject _readyAnimation;

        [SerializeField]
        protected GameObject _darkness;

        [SerializeField]
        protected GameObject _notReadyIndicator;

        [SerializeField]
        protected AudioUIDictionarySO.ESoundType _readySound;

        [SerializeField]
        protected AudioUIDictionarySO.ESoundType _unavailableSound;

        protected PlayerItemSpell _targetSpell;
        protected Material _spellIconMaterial;
        /// <summary>
        /// Starts true, so a spell that is available on its first check triggers no animation or
        /// ready sound.
        /// </summary>
        protected bool _previousAvailable = true;

        public override void Init(PlayerItemBaseSO target)
        {
            base.Init(target);
            // A non-spell item leaves _targetSpell null, which turns off the ready and darkness
            // visuals and makes Update zero the cooldown fill.
            _targetSpell = _targetItem as PlayerItemSpell;
            if (_targetSpell != null)
            {
                CheckAvailability();
            }
            else
            {
                _readyAnimation.SetActive(false);
                _darkness.SetActive(false);
            }
        }

        /// <summary>
        /// Subscribed in Awake and removed in OnDestroy, so it also reacts while the slot is
        /// disabled.
        /// </summary>
        private void OnSpellUseValidationFailed(PlayerItemSpell spell, int slot)
        {
            if (_targetSpell != null && _targetSpell == spell)
            {
                _notReadyIndicator.SetActive(true);
                UISoundPlayer.PlayUISound(AudioUIDictionarySO.ESoundType.SpellCastFail);
            }
        }

        private void CheckAvailability()
        {
            bool manaAvailable = _targetSpell.ValidateCostAvailable();
            bool cooldownReady = _targetSpell.IsCooldownTimeReady;
            _icon.color = manaAvailable ? Color.white : _noManaColor;

            // Both must hold, so a spell that has mana but is still cooling down counts as
            // unavailable.
            bool available = manaAvailable & cooldownReady;
            if (available != _previousAvailable)
            {
                _readyAnimation.SetActive(available);
                _darkness.SetActive(!available);
                _previousAvailable = available;

                if (available)
                {
                    UISoundPlayer.PlayUISound(_readySound);
                }
            }
        }

        private void Awake()
        {
            PlayerInventory.OnSpellUseValidationFailed += OnSpellUseValidationFailed;
            // Replaces the shared material with a per-slot copy, so material changes on one icon
            // don't reach the others.
            _icon.material = new Material(_icon.material);
            _spellIconMaterial = _icon.material;
        }

        private void OnDestroy()
        {
            PlayerInventory.OnSpellUseValidationFailed -= OnSpellUseValidationFailed;
        }

        private void Update()
        {
            if (_targetSpell == null)
            {
                _timeCooldownImage.fillAmount = 0;
                return;
            }

            // The fraction is inverted: a CooldownTime01 of 0.25 gives a fill of 0.75.
            _timeCooldownImage.fillAmount = 1 - _targetSpell.CooldownTime01;
            CheckAvailability();
        }
    }
}
