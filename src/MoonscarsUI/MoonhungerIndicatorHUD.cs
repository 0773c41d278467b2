/*
 * Shows the moon icon in red while moonhunger is active. The red glow turns on during moonhunger,
 * or once bravery reaches the level set in the cloning settings after the first-moonhunger flags
 * have validated. It reads the active save in Awake and follows that save's moonhunger and
 * bravery-level events until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

using SaveSystem;

namespace MoonscarsUI
{
    public class MoonhungerIndicatorHUD : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private Sprite _moonNormal;

        [SerializeField]
        private Sprite _moonRed;

        [SerializeField]
        private GameObject _redMoonGlow;

        /// <summary>
        /// Latches once true; until then each update asks SceneController again.
        /// </summary>
        private bool _firstMoonhungerFlagsValidationCache = false;

        private void Init(bool moonhungerState, int braveryLevel)
        {
            _image.sprite = moonhungerState ? _moonRed : _moonNormal;

            if (!_firstMoonhungerFlagsValidationCache)
            {
                _firstMoonhungerFlagsValidationCache = Singleton<SceneController>.Instance.GetFlagsForFirstMoonhungerValidated();
            }

            // && binds before ||. With a required level of 3, bravery 3 with validated flags
            // lights the glow, while bravery 2 lights it only during moonhunger.
            _redMoonGlow.SetActive(braveryLevel >= AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerBraveryLevelRequired && _firstMoonhungerFlagsValidationCache || moonhungerState);
        }

        /// <summary>
        /// Takes the new state and reads the bravery level from the active save.
        /// </summary>
        private void OnMoonhungerchanged(bool before, bool after)
        {
            Init(after, SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryLevel);
        }

        /// <summary>
        /// Leaves the sprite alone and reads the moonhunger state from the active save to decide
        /// the glow.
        /// </summary>
        private void OnBraveryLevelChanged(int braveryLevel, int pointsLeftToUse)
        {
            if (!_firstMoonhungerFlagsValidationCache)
            {
                _firstMoonhungerFlagsValidationCache = Singleton<SceneController>.Instance.GetFlagsForFirstMoonhungerValidated();
            }

            _redMoonGlow.SetActive(braveryLevel >= AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerBraveryLevelRequired && _firstMoonhungerFlagsValidationCache || SavesHandler.ActiveSave.WorldData.MoonhungerActive);
        }

        private void Awake()
        {
            SaveData data = SavesHandler.ActiveSave;

            Init(data.WorldData.MoonhungerActive, data.BraveryData.BraveryLevel);

            data.WorldData.OnMoonhungerStateChanged += OnMoonhungerchanged;

            data.BraveryData.OnLevelChanged += OnBraveryLevelChanged;
        }

        private void OnDestroy()
        {
            SaveData data = SavesHandler.ActiveSave;
            data.WorldData.OnMoonhungerStateChanged -= OnMoonhungerchanged;
            data.BraveryData.OnLevelChanged -= OnBraveryLevelChanged;
        }
    }
}
