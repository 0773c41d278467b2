/*
 * Shows whether Moonhunger is active and how many glands the player holds. A hold-to-confirm
 * button spends one gland to turn Moonhunger off. Init rebuilds every widget from the active save
 * and the inventory. It runs on each enable and again after each completed hold, so the display
 * and the button's state follow the new values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class SavePointMoonhungerPanel : MonoBehaviour
    {
        [SerializeField]
        private Toggle _toggleMhOn;

        [SerializeField]
        private Toggle _toggleMhOff;

        [SerializeField]
        private TextMeshProUGUI _textSituation;

        [SerializeField]
        private TextMeshProUGUI _textItems;

        [SerializeField]
        private ButtonExpanded _button;

        [SerializeField]
        private Selectable _defaultSelectable;

        private const string k_situationOffer = "UI/SavePointPanel/Moonrite/InfoOffer";
        private const string k_situationNormal = "UI/SavePointPanel/Moonrite/InfoNormal";
        private const string k_itemQuantity = "UI/SavePointPanel/Moonrite/Cost";


        public void Init()
        {
            bool moonhungerIsSet = SaveSystem.SavesHandler.ActiveSave.WorldData.MoonhungerActive;
            Toggle toggle = moonhungerIsSet ? _toggleMhOn : _toggleMhOff;
            // Both toggles are cleared before the matching one is turned on, so exactly one ends
            // up on whatever state the toggles had.
            _toggleMhOff.isOn = false;
            _toggleMhOn.isOn = false;
            toggle.isOn = true;

            _textSituation.text = moonhungerIsSet ? k_situationOffer.ToLocalized() : k_situationNormal.ToLocalized();
            _textSituation.SetLocalizedFont();

            int glandAmount = PlayerInventory.GlandsCurrent;
            // The localized cost string takes the current gland count as its {0} argument.
            _textItems.text = string.Format(k_itemQuantity.ToLocalized(), glandAmount);
            _textItems.SetLocalizedFont();

            // The button works only if the player has at least one gland, Moonhunger is active,
            // MoonStatus is 0 and no player modifier forces Moonhunger. For example, with 0 glands
            // it stays disabled whatever the other conditions are.
            _button.interactable =
                glandAmount > 0 &&
                moonhungerIsSet &&
                SaveSystem.SavesHandler.ActiveSave.WorldData.MoonStatus == 0 &&
                !SceneController.Instance.Player.PlayerPawn.PlayerModifierController.MoonhungerForced;
            _defaultSelectable.Select();
        }


        private void OnButtonPressed()
        {
            // Clears the flag, shows the announcement and system message, takes one gland, and
            // then calls Init again. Because Moonhunger is now off, that Init disables the button.
            SaveSystem.SavesHandler.ActiveSave.WorldData.SetMoonhungerActive(false);
            ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.MoonhungerOff);
            ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MoonhungerOff);
            PlayerInventory.RemoveGland(1);
            Init();
        }


        private void OnEnable()
        {
            Init();
        }


        private void Awake()
        {
            // Bound to a completed hold rather than onClick, so a plain press does nothing.
            _button.OnHoldCompleted += OnButtonPressed;
        }


        private void OnDestroy()
        {
            _button.OnHoldCompleted -= OnButtonPressed;
        }
    }
}
