/*
 * A start screen with new game, continue, quit, reset data and language buttons. Start wires every
 * click handler, makes Continue interactable only if a save named "DevSave" exists, focuses
 * Continue or New Game to match, and sets the target frame rate to 60. New Game creates a save
 * under that name and loads RootScene, while Continue loads RootScene directly. Each language
 * button switches the localization language only if that language is available, and OnDestroy
 * strips all click listeners.
 */
using I2.Loc;
using UnityEngine;
using SaveSystem;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace MoonscarsUI
{
    public class DiscilamerMenuView : MonoBehaviour
    {
        [SerializeField]
        private Button         _onPlayNewButton;
        [SerializeField]
        private Button         _onPlayContinueButton;
        [SerializeField]
        private Button         _onQuitButton;
        [SerializeField]
        private Button         _onResetDataButton;

        [Space]
        [SerializeField]
        private Button         _buttonLanguageEn;
        [SerializeField]
        private Button         _buttonLanguageRu;
        [SerializeField]
        private Button         _buttonLanguageFr;
        [SerializeField]
        private Button         _buttonLanguageGer;
        [SerializeField]
        private Button         _buttonLanguageSp;
        [SerializeField]
        private Button         _buttonLanguageJp;
        [SerializeField]
        private Button         _buttonLanguageCh;


        private void StartGame()
        {
            // Single mode unloads the currently loaded scenes, so this menu is destroyed and its
            // OnDestroy clears the button listeners.
            SceneManager.LoadScene("RootScene", LoadSceneMode.Single);
        }

        private void OnPlayNewPressed()
        {
            // This uses the same save name that Start checks to decide whether Continue is
            // interactable.
            SavesHandler.CreateNewSaveData("DevSave");

            StartGame();
        }

        private void OnPlayContinuePressed()
        {
            // This loads the scene without touching save data, and it is reachable only when Start
            // found the save.
            StartGame();
        }

        private void OnQuitPressed()
        {
            Application.Quit();
        }

        private void OnResetDataPressed()
        {
            // Every PlayerPrefs key is deleted and written out explicitly before quitting;
            // Application.Quit has no effect in the Unity editor, so there the menu stays open.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            Application.Quit();
        }

        private void OnLanguageButtonEn()
        {
            // When a language is missing from the localization data, the current language stays
            // unchanged rather than being set to an unknown name; every language handler below
            // follows the same pattern.
            if (LocalizationManager.HasLanguage("English"))
            {
                LocalizationManager.CurrentLanguage = "English";
            }
        }

        private void OnLanguageButtonRu()
        {
            if (LocalizationManager.HasLanguage("Russian"))
            {
                LocalizationManager.CurrentLanguage = "Russian";
            }
        }

        private void OnLanguageButtonFr()
        {
            if (LocalizationManager.HasLanguage("French"))
            {
                LocalizationManager.CurrentLanguage = "French";
            }
        }

        private void OnLanguageButtonGer()
        {
            if (LocalizationManager.HasLanguage("German"))
            {
                LocalizationManager.CurrentLanguage = "German";
            }
        }

        private void OnLanguageButtonSp()
        {
            if (LocalizationManager.HasLanguage("Spanish"))
            {
                LocalizationManager.CurrentLanguage = "Spanish";
            }
        }

        private void OnLanguageButtonJp()
        {
            if (LocalizationManager.HasLanguage("Japanese"))
            {
                LocalizationManager.CurrentLanguage = "Japanese";
            }
        }

        private void OnLanguageButtonCh()
        {
            if (LocalizationManager.HasLanguage("Chinese"))
            {
                LocalizationManager.CurrentLanguage = "Chinese";
            }
        }

        private void OnInputPlatformChanged(Constants.EPlatform obj)
        {
        }

        private void Start()
        {
            // These listeners are added in Start, so nothing responds to clicks before the first
            // frame this object runs.
            _onPlayNewButton.onClick.AddListener(OnPlayNewPressed);
            _onPlayContinueButton.onClick.AddListener(OnPlayContinuePressed);
            // The chained assignment sets Continue's interactable flag and keeps the same result
            // in hasSave for choosing the focus below.
            bool hasSave = _onPlayContinueButton.interactable = SavesHandler.CheckSaveExists("DevSave");
            _onQuitButton.onClick.AddListener(OnQuitPressed);
            _onResetDataButton.onClick.AddListener(OnResetDataPressed);

            _buttonLanguageEn.onClick.AddListener(OnLanguageButtonEn);
            _buttonLanguageRu.onClick.AddListener(OnLanguageButtonRu);
            _buttonLanguageFr.onClick.AddListener(OnLanguageButtonFr);
            _buttonLanguageGer.onClick.AddListener(OnLanguageButtonGer);
            _buttonLanguageSp.onClick.AddListener(OnLanguageButtonSp);
            _buttonLanguageJp.onClick.AddListener(OnLanguageButtonJp);
            _buttonLanguageCh.onClick.AddListener(OnLanguageButtonCh);

            // Focus goes to Continue when a save exists, and otherwise to New Game.
            if (hasSave)
            {
                _onPlayContinueButton.Select();
            }
            else
            {
                _onPlayNewButton.Select();
            }

            // This frame rate setting is application-wide and stays in effect after RootScene
            // loads.
            Application.targetFrameRate = 60;
        }

        private void OnDestroy()
        {
            // RemoveAllListeners also drops any listeners added to these buttons from elsewhere,
            // not only the ones added in Start.
            _onPlayNewButton.onClick.RemoveAllListeners();
            _onPlayContinueButton.onClick.RemoveAllListeners();
            _onQuitButton.onClick.RemoveAllListeners();
            _onResetDataButton.onClick.RemoveAllListeners();
            _buttonLanguageEn.onClick.RemoveAllListeners();
            _buttonLanguageRu.onClick.RemoveAllListeners();
            _buttonLanguageFr.onClick.RemoveAllListeners();
            _buttonLanguageGer.onClick.RemoveAllListeners();
            _buttonLanguageSp.onClick.RemoveAllListeners();
            _buttonLanguageJp.onClick.RemoveAllListeners();
            _buttonLanguageCh.onClick.RemoveAllListeners();
        }
    }
}
