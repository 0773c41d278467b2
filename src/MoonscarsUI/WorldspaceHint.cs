/*
 * Shows a world-space hint view while the player stands in a trigger. It completes the hint either
 * when the player performs the trigger's action or, if so configured, on leaving. Completion
 * happens once: it hides the view, drops the trigger subscriptions, sets the global flag to true
 * and runs the event tree. A true flag found in the save at Awake destroys the hint so it does not
 * appear again. An optional wake-up receiver keeps the trigger object off until it fires, an
 * optional tutorial stage gates showing, and child objects switch between keyboard and
 * non-keyboard variants as the input platform changes.
 */
using UnityEngine;
using ScriptedEvents;
using SaveSystem;
using static Constants;

namespace MoonscarsUI
{
    /// <summary>
    /// UI element that is unlocked in-game while the player is exploring the world.
    /// This one is standing alone, not associated with an in-game object,
    /// also being independent from the tutorial system.
    /// </summary>
    public class WorldspaceHint : MonoBehaviour
    {
        /// <summary>
        /// Global flag marking the hint as used; when empty, no flag is read or written.
        /// </summary>
        [SerializeField, GlobalFlag] private string _useFlag;
        [SerializeField] private EventTreeSO _eventTree;

        [SerializeField] private UIView _canvas;
        [SerializeField] private PlayerTrigger _playerTrigger;
        [Space]
        [SerializeField] private bool _completeOnExit;
        
        [Space]
        [SerializeField] private TriggerReceiver _triggerWakeup;

        [SerializeField] private bool _requireTutorialStep;
        [SerializeField] private WorldData.ETutorialStage _targetTutorialStage;

        [Header("Composite bindings stuff")]
        [SerializeField] private GameObject[] _hintsForKeyboardOnly;
        [SerializeField] private GameObject[] _hintsForNotKeyboardOnly;

        /// <summary>
        /// Guards Complete and the trigger handlers so completion and its side effects happen at
        /// most once.
        /// </summary>
        private bool _completed;

        private PlayerInputNewUniversal _playerInputInstance;


        private void Complete()
        {
            if (_completed)
            {
                return;
            }

            _completed = true;

            _canvas.Hide();
            // Trigger events are dropped here; OnDestroy removes them again, which has no effect
            // for handlers already removed.
            _playerTrigger.OnPlayerEnter -= OnPlayerEnter;
            _playerTrigger.OnPlayerExit -= OnPlayerExit;
            _playerTrigger.OnPlayerActionTriggeredCallback -= OnPlayerActionTriggered;

            if (_triggerWakeup != null)
            {
                _triggerWakeup.OnReceivedTriggerSimple -= OnSimpleTriggerReceived;
            }

            if (!string.IsNullOrEmpty(_useFlag))
            {
                // Written to the active save, so a later Awake reading the same save destroys the
                // hint.
                SavesHandler.ActiveSave.GlobalFlags.SetFlag(_useFlag, true);
            }

            if (_eventTree != null)
            {
                Singleton<EventTreeFacade>.Instance.RunEventTree(_eventTree);
            }
        }

        private void UpdateHintsVisibility(EPlatform currentPlatform)
        {
            for (int i = 0; i < _hintsForKeyboardOnly.Length; i++)
            {
                // Keyboard-only hints appear only on PC; every other platform gets the other set.
                _hintsForKeyboardOnly[i].SetActive(currentPlatform == EPlatform.PC);
            }
            for (int i = 0; i < _hintsForNotKeyboardOnly.Length; i++)
            {
                _hintsForNotKeyboardOnly[i].SetActive(currentPlatform != EPlatform.PC);
            }
        }

        private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
        {
            if (_completed)
            {
                return;
            }

            // An already active canvas, including one still fading out, is not shown again.
            if (_canvas.gameObject.activeInHierarchy)
            {
                return;
            }

            // With the gate on, the hint shows only while the tutorial is at exactly the target
            // stage.
            if (_requireTutorialStep && _targetTutorialStage != Singleton<TutorialController>.Instance.CurrentStage)
            {
                return;
            }

            _canvas.Show();
        }

        private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
        {
            if (_completed)
            {
                return;
            }

            // Leaving without a visible hint, for example after the tutorial gate refused entry,
            // neither hides nor completes.
            if (!_canvas.gameObject.activeInHierarchy)
            {
                return;
            }

            if (_completeOnExit)
            {
                Complete();
            }
            else
            {
                _canvas.Hide();
            }
        }

        private void OnSimpleTriggerReceived()
        {
            // The wake-up receiver only switches the trigger object on; nothing here switches it
            // off again.
            _playerTrigger.gameObject.SetActive(true);
        }

        private void OnPlayerActionTriggered(PlayerTrigger trigger, PlayerRelated.EPlayerAction actionType)
        {
            Complete();
        }

        private void OnInputPlatformChanged(EPlatform platform)
        {
            UpdateHintsVisibility(platform);
        }

        private void Awake()
        {
            _playerTrigger.OnPlayerEnter += OnPlayerEnter;
            _playerTrigger.OnPlayerExit += OnPlayerExit;
            _playerTrigger.OnPlayerActionTriggeredCallback += OnPlayerActionTriggered;

            if (_triggerWakeup != null)
            {
                _triggerWakeup.OnReceivedTriggerSimple += OnSimpleTriggerReceived;
            }

            // Hidden instantly at load, with no fade-out.
            _canvas.Hide(true);

            if (!string.IsNullOrEmpty(_useFlag))
            {
                // A missing stored value leaves the hint in place, the same as false.
                bool? flag = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_useFlag);
                if (flag.HasValue)
                {
                    // Destroy takes effect at the end of the frame, so the rest of Awake still
                    // runs and OnDestroy then removes every subscription.
                    if (flag.Value)
                    {
                        // Already got this flag
                        Destroy(gameObject);
                    }
                }
            }

            if (_triggerWakeup != null)
            {
                // Until the wake-up trigger fires, the player trigger object stays off, so the
                // hint cannot show.
                _playerTrigger.gameObject.SetActive(false);
            }

            _playerInputInstance = PlayerInputNewUniversal.Instance;
            // Applied once from the current platform, then kept in sync through OnPlatformChanged.
            UpdateHintsVisibility(_playerInputInstance.CurrentPlatform);
            _playerInputInstance.OnPlatformChanged += OnInputPlatformChanged;
        }

        private void OnDestroy()
        {
            _playerTrigger.OnPlayerEnter -= OnPlayerEnter;
            _playerTrigger.OnPlayerExit -= OnPlayerExit;
            _playerTrigger.OnPlayerActionTriggeredCallback -= OnPlayerActionTriggered;

            if (_triggerWakeup != null)
            {
                _triggerWakeup.OnReceivedTriggerSimple -= OnSimpleTriggerReceived;
            }

            // The stored instance is used so the unsubscribe reaches the same object that Awake
            // subscribed to.
            _playerInputInstance.OnPlatformChanged -= OnInputPlatformChanged;
            _playerInputInstance = null;
        }
    }
}
