/*
 * Lets the player choose a new input for one key by running Input System interactive rebinding
 * operations when the row's button is clicked. StartRebinding hides the key image, shows the
 * question hint, raises OnStartRebinding, and looks up the action for the key and current
 * platform. It then starts either one whole-action operation or one operation per composite part
 * with the set name, accepting keyboard and mouse on PC and other devices elsewhere.
 * OnRebindComplete handles both completion and cancel, and the last operation to finish re-enables
 * the actions, restores the image and raises OnStopRebinding.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;

namespace MoonscarsUI
{
    public class OptionsElementRebindable : OptionsElement
    {
        public event Action<OptionsElementRebindable> OnStartRebinding;
        public event Action<OptionsElementRebindable> OnStopRebinding;


        [SerializeField] private ButtonExpanded _button;
        [SerializeField] private KeysUISO.EKey  _key;
        [SerializeField] private KeyImagePlatformSpecific _imagePlatformSpecific;
        /// <summary>
        /// When empty, the whole action is rebound; otherwise only bindings whose name equals this
        /// value are rebound.
        /// </summary>
        [SerializeField] private string _compositeBindingName = string.Empty;
        [SerializeField] TextMeshProUGUI _hintQuestion;

        /// <summary>
        /// Number of operations started and not yet completed or cancelled. A new rebind can only
        /// start when this is 0.
        /// </summary>
        int _rebindingCount = 0;

        public void UpdateImage()
        {
            // Skipped while the row is hidden, such as a keyboard-only row on another platform.
            if (gameObject.activeInHierarchy)
                _imagePlatformSpecific.UpdateImage(false);
        }

        private void StartRebinding()
        {
            // Guards against a second start while operations are still open; OnButtonSubmit makes
            // the same check.
            if (_rebindingCount > 0)
            {
                Debug.LogError("rebinding count not 0 - can't start rebiding!");
                return;
            }

            Debug.Log("On rebind start: " + gameObject.name);

            _imagePlatformSpecific.gameObject.SetActive(false);
            _hintQuestion.gameObject.SetActive(true);

            // Raised before the action lookup. If the lookup fails below, no operation starts and
            // OnStopRebinding is raised straight away.
            OnStartRebinding?.Invoke(this);

            var currentPlatform = Singleton<InputPlatformSpecificController>.Instance.CurrentPlatform;
            var action = AssetDatabaseSO.Instance.KeysUI.GetInputActionReference(_key, currentPlatform);

            if (action == null) 
            {
                Debug.LogError("OptionsElementRebindable::StartRebinding() - not action reference!");
                // No operation was started, so the rebind ends at once to bring back the image and
                // the hints.
                EndRebinding();
                return;
            }

            // With no composite name, the first binding starts one whole-action rebind and the loop
            // ends. With a name, only parts with that name are rebound, each by its own index.
            var inputBindingList = action.bindings;
            for (int i = 0; i < inputBindingList.Count; i++)
            {
                if (currentPlatform == Constants.EPlatform.PC)
                {
                    if (string.IsNullOrEmpty(_compositeBindingName))
                    {
                        // The player actions are disabled before each operation starts and are
                        // only enabled again once the count returns to 0.
                        PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance.Disable();
                        _rebindingCount++;
                        Debug.Log("<color=white>_rebindingCount++</color> " + _rebindingCount);

                        // On PC only keyboard and mouse controls are accepted, minus the listed
                        // keys. Escape cannot be bound and cancels the operation instead. Cancel
                        // goes to the same handler as completion, so both paths lower the count.
                        action.PerformInteractiveRebinding()
                            .WithControlsHavingToMatchPath("<Keyboard>")
                            .WithControlsHavingToMatchPath("<Mouse>")
                            .WithControlsExcluding("<Keyboard>/escape")
                            .WithControlsExcluding("<Keyboard>/printScreen")
                            .WithControlsExcluding("<Keyboard>/scrollLock")
                            .WithControlsExcluding("<Keyboard>/pause")
                            .WithControlsExcluding("<Keyboard>/numLock")
                            .WithControlsExcluding("<Keyboard>/anyKey")
                            .WithCancelingThrough("<Keyboard>/escape")
                            .OnComplete(OnRebindComplete)
                            .OnCancel(OnRebindComplete)
                            .Start();

                        Debug.Log("start rebinding operation");
                        // One whole-action operation is enough, so the loop stops at the first
                        // binding.
                        break;
                    }
                    else if (_compositeBindingName == inputBindingList[i].name)
                    {
                        PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance.Disable();
                        _rebindingCount++;
                        Debug.Log("<color=white>_rebindingCount++</color> " + _rebindingCount);

                        // Rebinds only binding i, the matching part. The loop keeps going, so two
                        // parts with the same name start two operations and raise the count to 2.
                        action.PerformInteractiveRebinding(i)
                            .WithControlsHavingToMatchPath("<Keyboard>")
                            .WithControlsHavingToMatchPath("<Mouse>")
                            .WithControlsExcluding("<Keyboard>/escape")
                            .WithControlsExcluding("<Keyboard>/printScreen")
                            .WithControlsExcluding("<Keyboard>/scrollLock")
                            .WithControlsExcluding("<Keyboard>/pause")
                            .WithControlsExcluding("<Keyboard>/numLock")
                            .WithControlsExcluding("<Keyboard>/anyKey")
                            .WithCancelingThrough("<Keyboard>/escape")
                            .OnComplete(OnRebindComplete)
                            .OnCancel(OnRebindComplete)
                            .Start();

                        Debug.Log("start rebinding composites operation");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(_compositeBindingName))
                    {
                        _rebindingCount++;
                        Debug.Log("<color=white>_rebindingCount++</color> " + _rebindingCount);

                        // Because of the break below, this is always 0, the action's first
                        // binding.
                        int indexCopy = i;

                        PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance.Disable();
                        // Other platforms exclude keyboard, mouse, the d-pad, the left stick and
                        // its press, and the right stick's up, left, right and press.
                        // OnApplyBinding replaces the library's own apply step, so the lambda must
                        // apply the path itself and then call OnRebindComplete.
                        action.PerformInteractiveRebinding()
                            .WithControlsExcluding("<Keyboard>/*")
                            .WithControlsExcluding("<Mouse>/*")
                            .WithControlsExcluding("*/dpad/*")
                            .WithControlsExcluding("*/leftStick/*")
                            .WithControlsExcluding("*/leftStick")
                            .WithControlsExcluding("*/leftStickPress")
                            .WithControlsExcluding("*/rightStick/up")
                            .WithControlsExcluding("*/rightStick/left")
                            .WithControlsExcluding("*/rightStick/right")
                            .WithControlsExcluding("*/rightStickPress")
                            .OnApplyBinding((op, path) =>
                            {
                                // The path is only rewritten when the stored binding names a
                                // layout in angle brackets. Otherwise nothing is applied and the
                                // operation simply completes.
                                string currentPath = inputBindingList[indexCopy].path;
                                if (currentPath.Contains("<"))
                                {
                                    Debug.Log("<color=white>default</color> path: " + currentPath);
                                    Debug.Log("<color=red>new</color> detected path: " + path);

                                    // Keeps the device layout of the stored path and takes the
                                    // control from the detected one. For example, stored
                                    // <Gamepad>/buttonSouth splits into Gamepad and /buttonSouth,
                                    // and detected <Joystick>/button2 splits into Joystick and
                                    // /button2, which gives <Gamepad>/button2.
                                    var currentPathParts = currentPath.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
                                    var newPathParts = path.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);

                                    // A mismatch is only logged; the format below uses just the
                                    // first two parts.
                                    if (currentPathParts.Length != newPathParts.Length)
                                    {
                                        Debug.LogError("Rebiding: splitting new and default path results in different quantity of parts!!");
                                    }

                                    newPathParts[0] = currentPathParts[0];

                                    path = string.Format("<{0}>{1}", newPathParts);
                                    Debug.Log("<color=green>new modified</color> path: " + path);

                                    // Applied as an override on the same binding index, so the
                                    // stored path is left as it is.
                                    action.ApplyBindingOverride(indexCopy, path);
                                }
                                
                                OnRebindComplete(op);
                            })
                            .OnCancel(OnRebindComplete)
                            .Start();

                        Debug.Log("start rebinding operation");
                        break;
                    }
                    else if (_compositeBindingName == inputBindingList[i].name)
                    {
                        PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance.Disable();
                        _rebindingCount++;
                        Debug.Log("<color=white>_rebindingCount++</color> " + _rebindingCount);

                        // A local copy is captured because the for-loop variable is shared by all
                        // iterations and would hold a later value by the time the callback runs.
                        int indexCopy = i;

                        // Uses the same filters and path rewrite as the whole-action case, but for
                        // binding i only. Unlike that case, a stored path without a layout is
                        // logged as a warning.
                        action.PerformInteractiveRebinding(i)
                            .WithControlsExcluding("<Keyboard>/*")
                            .WithControlsExcluding("<Mouse>/*")
                            .WithControlsExcluding("*/dpad/*")
                            .WithControlsExcluding("*/leftStick/*")
                            .WithControlsExcluding("*/leftStick")
                            .WithControlsExcluding("*/leftStickPress")
                            .WithControlsExcluding("*/rightStick/up")
                            .WithControlsExcluding("*/rightStick/left")
                            .WithControlsExcluding("*/rightStick/right")
                            .WithControlsExcluding("*/rightStickPress")
                            .OnApplyBinding((op, path) =>
                            {
                                string currentPath = inputBindingList[indexCopy].path;
                                if (currentPath.Contains("<"))
                                {
                                    Debug.Log("<color=white>default</color> path: " + currentPath);
                                    Debug.Log("<color=red>new detected</color> path: " + path);

                                    var currentPathParts = currentPath.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
                                    var newPathParts = path.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);

                                    if (currentPathParts.Length != newPathParts.Length)
                                    {
                                        Debug.LogError("Rebiding: splitting new and default path results in different quantity of parts!!");
                                    }

                                    newPathParts[0] = currentPathParts[0];

                                    path = string.Format("<{0}>{1}", newPathParts);
                                    Debug.Log("<color=green>new modified</color> path: " + path);

                                    action.ApplyBindingOverride(indexCopy, path);
                                }
                                else
                                {
                                    Debug.LogWarning("previous path not containing <: " + currentPath);
                                }

                                OnRebindComplete(op);
                            })
                            .OnCancel(OnRebindComplete)
                            .Start();

                        Debug.Log("start rebinding composites operation");
                    }
                }
            }

            // The count is still 0 here when no binding had the composite name or the action has
            // no bindings. The rebind ends now so the row does not stay in its question state.
            if (_rebindingCount == 0)
                EndRebinding();
        }

        private void EndRebinding()
        {
            _imagePlatformSpecific.gameObject.SetActive(true);
            _hintQuestion.gameObject.SetActive(false);
            OnStopRebinding?.Invoke(this);
        }

        private void OnRebindComplete(InputActionRebindingExtensions.RebindingOperation op)
        {
            Debug.Log("<color=pink>REBIND COMPLETE</color>");

            // Disposes the finished or cancelled operation before the count drops.
            op.Dispose();
            _rebindingCount--;
            Debug.Log("<color=white>_rebindingCount--</color> " + _rebindingCount);

            // A negative count means more completions than starts; it is logged and nothing is
            // restored.
            if (_rebindingCount < 0)
            {
                Debug.LogError("rebinding count already less than 0 , can't stop");
                return;
            }

            // Other composite parts are still waiting for input; for example, a count of 2 drops
            // to 1 and returns. Only the last operation restores state.
            if (_rebindingCount > 0)
                return;

            PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance.Enable();

            Debug.Log("On rebind stop: " + gameObject.name);

            EndRebinding();

            // Redraws the key image so it shows the binding now in effect.
            _imagePlatformSpecific.UpdateImage(false);
        }

        private void OnButtonSubmit()
        {
            if (_rebindingCount == 0)
            {
                StartRebinding();
            }
        }

        private void OnButtonSelected()
        {
            SetHighlighted(true);
            RaiseOnSelectEvent();
        }

        private void OnButtonDeselected()
        {
            SetHighlighted(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _button.onClick.AddListener(OnButtonSubmit);
            _button.OnSelected += OnButtonSelected;
            _button.OnDeselected += OnButtonDeselected;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _button.onClick.RemoveListener(OnButtonSubmit);
            _button.OnSelected -= OnButtonSelected;
            _button.OnDeselected -= OnButtonDeselected;
        }
    }
}
