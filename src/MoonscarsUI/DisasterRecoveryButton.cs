/*
 * Teleports the player to the last save point once the UI alternate input has been held for a set
 * time, and shows the progress as a filling image. OnEnable subscribes OnAlternateInput to the
 * input singleton's on/off event. A press records the start time, and Update turns the elapsed
 * unscaled time into a fill fraction, calling DoTeleport when the fill reaches 1. DoTeleport
 * checks ValidateIsPossible again at that moment. Reset clears the fill and timing on release, on
 * failed validation, on enable and on disable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class DisasterRecoveryButton : MonoBehaviour
    {
        /// <summary>
        /// Seconds the input must be held, because the fill reaches 1 exactly at start time plus
        /// this value.
        /// </summary>
        [SerializeField] float _holdDuration = 5f;
        [SerializeField] Image _fillImage;

        float _startTime = 0f;
        PlayerInputNewUI _uiInputInstance;
        bool _keyHeldDown = false;

        /// <summary>
        /// True only when saving is not restricted, the player is alive and the active save's
        /// controlled player has a non-empty save point GUID; it is public so callers can check
        /// before offering the action.
        /// </summary>
        public bool ValidateIsPossible()
        {
            SceneController sceneController = Singleton<SceneController>.Instance;
            return (
                sceneController.SaveRestricted == false &&
                sceneController.Player.IsDead == false &&
                !string.IsNullOrEmpty(SaveSystem.SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData().SavePointGUID)
            );
        }

        void Reset()
        {
            _fillImage.fillAmount = 0f;
            _fillImage.enabled = false;
            _startTime = 0f;
            _keyHeldDown = false;
        }

        /// <summary>
        /// Closes the character screen and restores the HUD before teleporting. On failure, Reset
        /// clears _keyHeldDown so Update stops calling this every frame.
        /// </summary>
        void DoTeleport()
        {
            if (ValidateIsPossible())
            {
                Singleton<ScreenUIController>.Instance.ShowCharacterScreen(false);
                Singleton<ScreenUIController>.Instance.HudController.HideForInventory(false);
                Singleton<SceneController>.Instance.TeleportPlayerToLastSavePoint();
            }
            else
            {
                Debug.LogWarning("DISASTER RECOVERY: Attempted to TP to last save point but when time came validation failed.");
                Reset();
            }
        }

        void OnAlternateInput(bool isKeyDown)
        {
            // Acts only on changes of state, so repeated events with the same value do not restart
            // the timer.
            if (isKeyDown != _keyHeldDown)
            {
                _fillImage.enabled = isKeyDown;

                // Unscaled time keeps the hold length independent of Time.timeScale, so a paused
                // or slowed game still fills normally.
                if (isKeyDown)
                {
                    // DOWN
                    _startTime = Time.unscaledTime;
                }
                else
                {
                    // UP
                    Reset();
                }

                _keyHeldDown = isKeyDown;
            }
        }

        void OnEnable()
        {
            Reset();
            _uiInputInstance = Singleton<PlayerInputNewUI>.Instance;
            _uiInputInstance.OnAlternatePressedOnOff += OnAlternateInput;
        }

        void OnDisable()
        {
            Reset();
            // Unsubscribes from the same instance captured in OnEnable and then drops the
            // reference.
            if (_uiInputInstance != null)
            {
                _uiInputInstance.OnAlternatePressedOnOff -= OnAlternateInput;
                _uiInputInstance = null;
            }
        }

        void Update()
        {
            // A _startTime of 0 means no press has been recorded. Example: start 10.0, duration 5,
            // now 12.5 gives InverseLerp 0.5; from 15.0 on it clamps to 1 and DoTeleport runs.
            if (_keyHeldDown && _startTime != 0f)
            {
                _fillImage.fillAmount = Mathf.InverseLerp(
                    _startTime,
                    _startTime + _holdDuration,
                    Time.unscaledTime
                );

                if (_fillImage.fillAmount >= 1f)
                {
                    DoTeleport();
                }
            }
        }
    }
}
