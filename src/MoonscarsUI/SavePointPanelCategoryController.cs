/*
 * Drives the category column of the save point menu. Selecting a category button records it as the
 * last selected and shows only that category's panel. Clicking some categories moves focus into
 * their panel's action button when that button can be used. OnEnable decides which categories are
 * visible from the save and CurrentSavePointGUID, then starts a coroutine that restores focus one
 * frame later. OnDisable hides every panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class SavePointPanelCategoryController : MonoBehaviour
    {
        [SerializeField]
        private ButtonExpanded _buttonReinforce;

        [SerializeField]
        private ButtonExpanded _buttonLearnSpells;

        [SerializeField]
        private ButtonExpanded _buttonTravel;

        [SerializeField]
        private ButtonExpanded _buttonMoonhunger;

        [SerializeField]
        private ButtonExpanded _buttonRegenerateSpecial;


        [Space]
        [SerializeField]
        private GameObject _panelReinforce;

        [SerializeField]
        private GameObject _panelLearnSpells;

        [SerializeField]
        private GameObject _panelTravel;

        [SerializeField]
        private GameObject _panelMoonhunger;

        [SerializeField]
        private GameObject _panelRegenerateSpecial;


        [Space]
        [SerializeField]
        private Selectable _learnSpellsButton;

        [SerializeField]
        private Selectable _alleviateMoonhungerButton;

        [SerializeField]
        private Selectable _regenerateSpecialButton;

        // state
        public string CurrentSavePointGUID { get; set; }
        /// <summary>
        /// The last category that had focus. Awake sets it to Travel, and CLateSelectFirst falls
        /// back to Travel if this button has since been hidden.
        /// </summary>
        private ButtonExpanded _lastSelected;


        public void SelectFirst()
        {
            _buttonTravel.Select();
        }


        /// <summary>
        /// Each panel is compared with the argument, so at most one is active; passing null hides
        /// them all.
        /// </summary>
        private void EnablePanel(GameObject panel)
        {
            _panelReinforce.SetActive(_panelReinforce == panel);
            _panelLearnSpells.SetActive(_panelLearnSpells == panel);
            _panelTravel.SetActive(_panelTravel == panel);
            _panelMoonhunger.SetActive(_panelMoonhunger == panel);
            _panelRegenerateSpecial.SetActive(_panelRegenerateSpecial == panel);
        }


        /// <summary>
        /// Disables UI input and clears the selection. It then waits one frame so the visibility
        /// changes made in OnEnable are in effect before activeInHierarchy is checked.
        /// </summary>
        private IEnumerator CLateSelectFirst()
        {
            ScreenUIController.Instance.DisableInputRetain();
            EventSystem.current.SetSelectedGameObject(null);
            yield return null;

            if (!_lastSelected.gameObject.activeInHierarchy)
            {
                _lastSelected = _buttonTravel;
            }
            _lastSelected.Select();
            // Calling OnSelect directly runs the selection handling, so the category's panel is
            // shown even though Select alone may not raise it.
            _lastSelected.OnSelect(null);
            // Input stays disabled for a further 0.2 s of real time; the retain above is released
            // after this wait.
            yield return new WaitForSecondsRealtime(0.2f);
            ScreenUIController.Instance.DisableInputRelease();
        }


        private void OnButtonReinforceSelected()
        {
            _lastSelected = _buttonReinforce;
            EnablePanel(_panelReinforce);
        }


        private void OnButtonLearnSpellsSelected()
        {
            _lastSelected = _buttonLearnSpells;
            EnablePanel(_panelLearnSpells);
        }

        /// <summary>
        /// Focus moves into the panel only when its action button is both active and interactable;
        /// otherwise focus stays on the category.
        /// </summary>
        private void OnButtonLearnSpellsClicked()
        {
            if (_learnSpellsButton.gameObject.activeInHierarchy && _learnSpellsButton.interactable)
            {
                _learnSpellsButton.Select();
            }
        }


        private void OnButtonTravelSelected()
        {
            _lastSelected = _buttonTravel;
            EnablePanel(_panelTravel);
        }


        private void OnButtonMoonhungerSelected()
        {
            _lastSelected = _buttonMoonhunger;
            EnablePanel(_panelMoonhunger);
        }


        private void OnButtonMoonhungerClicked()
        {
            // For example, with no glands SavePointMoonhungerPanel makes this button
            // non-interactable, so clicking the category leaves focus where it is.
            if (_alleviateMoonhungerButton.gameObject.activeInHierarchy && _alleviateMoonhungerButton.interactable)
            {
                _alleviateMoonhungerButton.Select();
            }
        }


        private void OnButtonRegenerateSpecialSelected()
        {
            _lastSelected = _buttonRegenerateSpecial;
            EnablePanel(_panelRegenerateSpecial);
        }


        private void OnButtonRegenerateSpecialClicked()
        {
            if (_regenerateSpecialButton.gameObject.activeInHierarchy && _regenerateSpecialButton.interactable)
            {
                _regenerateSpecialButton.Select();
            }
        }


        private void Awake()
        {
            _buttonReinforce.OnSelected += OnButtonReinforceSelected;
            _buttonLearnSpells.OnSelected += OnButtonLearnSpellsSelected;
            _buttonLearnSpells.onClick.AddListener(OnButtonLearnSpellsClicked);
            _buttonTravel.OnSelected += OnButtonTravelSelected;
            _buttonMoonhunger.OnSelected += OnButtonMoonhungerSelected;
            _buttonMoonhunger.onClick.AddListener(OnButtonMoonhungerClicked);
            _buttonRegenerateSpecial.OnSelected += OnButtonRegenerateSpecialSelected;
            _buttonRegenerateSpecial.onClick.AddListener(OnButtonRegenerateSpecialClicked);
            _lastSelected = _buttonTravel;
        }


        private void OnDestroy()
        {
            _buttonReinforce.OnSelected -= OnButtonReinforceSelected;
            _buttonLearnSpells.OnSelected -= OnButtonLearnSpellsSelected;
            _buttonLearnSpells.onClick.RemoveListener(OnButtonLearnSpellsClicked);
            _buttonTravel.OnSelected -= OnButtonTravelSelected;
            _buttonMoonhunger.OnSelected -= OnButtonMoonhungerSelected;
            _buttonMoonhunger.onClick.RemoveListener(OnButtonMoonhungerClicked);
            _buttonRegenerateSpecial.OnSelected -= OnButtonRegenerateSpecialSelected;
            _buttonRegenerateSpecial.onClick.RemoveListener(OnButtonRegenerateSpecialClicked);
        }


        private void OnEnable()
        {
            var save = SaveSystem.SavesHandler.ActiveSave;
            // Regenerate Special appears only when no doppelganger is active and at least one
            // special has been generated. Reinforce is hidden at the hub save point. Moonhunger
            // appears only after its tutorial has been shown.
            _buttonRegenerateSpecial.gameObject.SetActive(!save.PlayerData.IsDoppelgangerActive && save.WorldData.SpecialGeneratedCount > 0);
            // CurrentSavePointGUID has to be set before this object is enabled, or the hub
            // comparison uses a stale value.
            _buttonReinforce.gameObject.SetActive(CurrentSavePointGUID != AssetDatabaseSO.Instance.SavePointsDatabase.HubSavePointInfo.GUID);
            _buttonMoonhunger.gameObject.SetActive(save.PlayerData.TutorialMoonhungerShowed);
            // Started after the visibility changes, so the fallback to Travel sees which buttons
            // were hidden.
            StartCoroutine(CLateSelectFirst());
        }


        private void OnDisable()
        {
            // Leaves every panel hidden until the next focus restore shows one.
            EnablePanel(null);
        }
    }
}
