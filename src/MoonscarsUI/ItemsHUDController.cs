/*
 * Drives the HUD for equipped spells, the weapon and the bravery status. On enable it fills every
 * spell slot and the weapon from PlayerInventory, then follows inventory events to refresh single
 * slots; on disable it stops listening. It also fades its canvas group over unscaled time,
 * forwards bar shakes to PlayerStatus, and hides the spells and bravery while the inventory is
 * open.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MoonscarsUI
{
    public class ItemsHUDController : UIView
    {
        [SerializeField]
        private PlayerStatus _playerStatus;

        [Space]
        [SerializeField]
        private ItemHUDActive[] _equippedSpells;
        [SerializeField]
        private ItemHUDWeapon _equippedWeapon;

        [SerializeField]
        private UIView _braveryStatus;
        [SerializeField]
        private GameObject _spellsContainer;

        private bool _previousBravery;
        private Coroutine _fadeCoroutine;

        //Track on complete to force execution on scene unload or similar situations.
        private Action _activeOnComplete;

        public void ShakeManaBar(bool highlight)
        {
            _playerStatus.ShakeManaBar(highlight);
        }

        public void ShakeHealthBar()
        {
            _playerStatus.ShakeHealthBar();
        }

        /// <summary>
        /// The bravery view's visibility is recorded on each hide call and restored on unhide only
        /// if it was showing. The spell container is simply toggled.
        /// </summary>
        public void HideForInventory(bool hide)
        {
            if (hide)
            {
                _previousBravery = _braveryStatus.IsViewActive;
                _braveryStatus.Hide();
                _spellsContainer.SetActive(false);
            }
            else
            {
                if (_previousBravery) _braveryStatus.Show();
                _spellsContainer.SetActive(true);
            }
        }
        /// <summary>
        /// Only one fade runs at a time. A new call stops the current one, and the new coroutine
        /// first runs the stopped fade's onComplete, so no callback is lost.
        /// </summary>
        public void Fade(float targetAlpha, float duration, Action onComplete = null)
        {
            if (_fadeCoroutine != null)
            {
                StopCoroutine(_fadeCoroutine);
            }

            _fadeCoroutine = StartCoroutine(CFade(targetAlpha, duration, onComplete));
        }

        /// <summary>
        /// Slot i shows PlayerInventory.SpellsEquipped[i], so that collection needs at least as
        /// many entries as _equippedSpells.
        /// </summary>
        private void Init()
        {
            for (int i = 0; i < _equippedSpells.Length; i++)
            {
                _equippedSpells[i].Init(PlayerInventory.SpellsEquipped[i]);
            }

            _equippedWeapon.Init(PlayerInventory.CloneWeapon);
        }
        
        /// <summary>
        /// Uses unscaled time, so fades run while the time scale is 0. For example, fading from
        /// alpha 1 to 0 over 0.5 s gives normTime 0.5 and alpha 0.5 at 0.25 s. With a duration of 0
        /// the loop is skipped and onComplete runs before Fade returns.
        /// </summary>
        private IEnumerator CFade(float targetAlpha, float duration, Action onComplete = null)
        {
            _activeOnComplete?.Invoke();
            _activeOnComplete = onComplete;

            var startAlpha = _canvasGroup.alpha;
            var startTime = Time.unscaledTime;
            var endTime = startTime + duration;

            for(var time = Time.unscaledTime; time < endTime; time = Time.unscaledTime)
            {
                var normTime = Mathf.InverseLerp(startTime, endTime, time);
                _canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, normTime);
                yield return null;
            }

            // Sets the exact target, since the last interpolated frame can stop short of it.
            _canvasGroup.alpha = targetAlpha;
            _fadeCoroutine = null;

            // Cleared before invoking, so a Fade started from inside onComplete won't run this
            // callback again.
            _activeOnComplete = null;
            onComplete?.Invoke();
        }

        /// <summary>
        /// The slot index from the event indexes _equippedSpells directly.
        /// </summary>
        private void OnSpellEquipped(PlayerItemSpell item, int slot)
        {
            _equippedSpells[slot].Init(item);
        }

        private void OnSpellUnequipped(PlayerItemSpell item, int slot)
        {
            _equippedSpells[slot].Init(null);
        }

        /// <summary>
        /// Ignores the passed weapon and reads PlayerInventory.CloneWeapon instead.
        /// </summary>
        private void OnWeaonAssigned (PlayerItemWeapon obj)
        {
            _equippedWeapon.Init(PlayerInventory.CloneWeapon);
        }

        /// <summary>
        /// Init runs before subscribing, so the HUD catches up on changes made while it was
        /// disabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            Init();
            PlayerInventory.OnSpellEquipped += OnSpellEquipped;
            PlayerInventory.OnSpellUnequipped += OnSpellUnequipped;
            PlayerInventory.OnWeaponCloneAssigned += OnWeaonAssigned;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            PlayerInventory.OnSpellEquipped -= OnSpellEquipped;
            PlayerInventory.OnSpellUnequipped -= OnSpellUnequipped;
            PlayerInventory.OnWeaponCloneAssigned -= OnWeaonAssigned;
        }
    }
}
