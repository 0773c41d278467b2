/*
 * Turns Unity Input System callbacks from four parallel action maps (XBOX gamepad, PS4 gamepad,
 * Switch gamepad and keyboard) into the axis and button delegates inherited from PlayerInputBase,
 * and tracks which map produced the latest input. OnEnable builds a fresh PlayerActionsAsset,
 * attaches one handler per action to both the performed and canceled phases of every map, enables
 * the asset and then applies any saved binding overrides; OnDisable detaches the same handlers and
 * disables it. Every handler funnels into DoChangeAxis or DoChangeButton, which store the value in
 * a shared held field, forward it to the listener and raise OnPlatformChanged when the source map
 * differs from the current one. RecenterResetInputs zeroes whatever is still held and notifies
 * only for values that actually change. Binding overrides are saved, loaded and deleted as JSON
 * through FileOperatorBase under one fixed name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

/// <summary>
/// The asset and the instance reference are both static, so with more than one component the one
/// that ran Awake or OnEnable last is the one they point at.
/// </summary>
public class PlayerInputNewUniversal : PlayerInputBase
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance reads null before Awake and after
    /// destruction.
    /// </summary>
    private static PlayerInputNewUniversal _instance;

    /// <summary>
    /// Replaced with a new PlayerActionsAsset on every OnEnable; OnDisable, the save, load and
    /// delete methods and PlayerActionsAssetInstance all act on whichever asset was created last,
    /// and this is null until the first OnEnable.
    /// </summary>
    private static PlayerActionsAsset _playerActionsAsset;

    /// <summary>
    /// Last value delivered for each axis and button. They are shared by all four action maps, so
    /// the most recent callback from any device overwrites the value: a keyboard key held at 1
    /// followed by a stick returning to 0 leaves _horizontal at 0.
    /// </summary>
    private float _horizontal;
    private float _vertical;
    /// <summary>
    /// True while the last callback for that button read a non-zero value; RecenterResetInputs
    /// checks these to send a release only for buttons that are still down.
    /// </summary>
    private bool _attack1Held;
    private bool _attack2Held;
    private bool _actionHeld;
    private bool _spell1Held;
    private bool _spell2Held;
    private bool _parryHeld;
    private bool _healHeld;
    private bool _dashHeld;
    private bool _jumpHeld;
    private bool _inventoryHeld;
    private bool _mapHeld;
    /// <summary>
    /// Camera axes follow the same store-and-forward rules as the movement axes and are reset last
    /// in RecenterResetInputs.
    /// </summary>
    private float _camHorizontal;
    private float _camVertical;

    /// <summary>
    /// Keys are action map names, looked up from context.action.actionMap.name on every callback.
    /// Each map subscribed in OnEnable needs an entry here, because the Dictionary indexer throws
    /// KeyNotFoundException for a missing name, and that throw comes after the value has already
    /// been stored and forwarded.
    /// </summary>
    private Dictionary<string, Constants.EPlatform> _platformsDict = new Dictionary<string, Constants.EPlatform>
    {
        { "PlayerActionsGamepadXBOX", Constants.EPlatform.xBox },
        { "PlayerActionsKeyboard", Constants.EPlatform.PC },
        { "PlayerActionsGamepadSwitch", Constants.EPlatform.Switch },
        { "PlayerActionsGamepadPS4", Constants.EPlatform.PS4 }
    };
    /// <summary>
    /// Starts at Constants.DefaultPlatform and changes only inside DoChangeAxis and DoChangeButton,
    /// so it reflects the map of the most recent input rather than which devices are connected.
    /// </summary>
    private Constants.EPlatform _currentPlatform = Constants.DefaultPlatform;
    
    /// <summary>
    /// Static accessor for the component registered in Awake.
    /// </summary>
    public static PlayerInputNewUniversal Instance => _instance;
    /// <summary>
    /// Raised with the new platform only when input arrives from a map other than the current one;
    /// repeated input from the same map does not raise it.
    /// </summary>
    public event Action<Constants.EPlatform> OnPlatformChanged;

    /// <summary>
    /// Read-only view of the platform tracked from the latest input.
    /// </summary>
    public Constants.EPlatform CurrentPlatform => _currentPlatform;
    
    /// <summary>
    /// ContextMenu exposes this in the component's Inspector menu. It writes under the fixed name
    /// CustomInputs, the same name LoadFromFile and DeleteFile use.
    /// </summary>
    [ContextMenu("Save to json")]
    public void SaveToFile()
    {
        // SaveBindingOverridesAsJson covers only bindings changed from their defaults, not the
        // full asset, so the file stays small and default bindings are never stored.
        string rebinds = _playerActionsAsset.SaveBindingOverridesAsJson();
        // Logging the JSON lets the saved overrides be checked in the console.
        Debug.Log("attempting save controls, json: " + rebinds);
        FileOperatorBase.Instance.Save("CustomInputs", rebinds);
    }

    /// <summary>
    /// Called at the end of OnEnable, so overrides saved earlier are applied to each newly created
    /// asset; with no saved file the asset keeps its default bindings.
    /// </summary>
    [ContextMenu("Load from json")]
    public void LoadFromFile()
    {
        // The existence check means Load is only reached when a saved file is there.
        if (FileOperatorBase.Instance.CheckFileExists("CustomInputs"))
        {
            string rebinds = FileOperatorBase.Instance.Load("CustomInputs");
            // Applies the overrides on top of the default bindings of the current static asset;
            // the file itself is left unchanged.
            _playerActionsAsset.LoadBindingOverridesFromJson(rebinds);
        }
    }

    /// <summary>
    /// Restores default bindings both on disk and in memory.
    /// </summary>
    [ContextMenu("Delete json")]
    public void DeleteFile()
    {
        // Checked first so Delete is only called for a file that exists.
        if (FileOperatorBase.Instance.CheckFileExists("CustomInputs"))
        {
            FileOperatorBase.Instance.Delete("CustomInputs");
        }
        
        // Runs even when no file exists, so overrides applied at runtime but never saved are
        // dropped too.
        _playerActionsAsset.RemoveAllBindingOverrides();
    }

    /// <summary>
    /// Exposes the current static asset; it is replaced on each OnEnable, so a reference kept by a
    /// caller goes stale after the next enable.
    /// </summary>
    public PlayerActionsAsset PlayerActionsAssetInstance => _playerActionsAsset;

    /// <summary>
    /// Resets every held input after the base class resets its own state. Each field is zeroed and
    /// its listener told only if it was non-zero or true, so a call while nothing is held sends no
    /// events.
    /// </summary>
    public override void RecenterResetInputs()
    {
        // Base reset runs first, before any of the notifications below.
        base.RecenterResetInputs();
        
        //Axis
        RecenterAxis(ref _horizontal, HorizontalChange);
        // Movement axes are cleared before buttons, so listeners see the stop in movement first.
        RecenterAxis(ref _vertical, VerticalChange);
        
        //Buttons
        RecenterButton(ref _attack1Held, Attack1);
        RecenterButton(ref _attack2Held, Attack2);
        RecenterButton(ref _actionHeld, UseAction);
        RecenterButton(ref _spell1Held, UseSpell1);
        RecenterButton(ref _spell2Held, UseSpell2);
        RecenterButton(ref _parryHeld, UseParry);
        RecenterButton(ref _healHeld, UseHeal);
        RecenterButton(ref _dashHeld, Dash);
        RecenterButton(ref _jumpHeld, Jump);
        RecenterButton(ref _inventoryHeld, InventoryPressed);
        RecenterButton(ref _mapHeld, OpenMapPressed);
        
        // Camera axes are cleared last, after all buttons.
        RecenterAxis(ref _camHorizontal, CamHorizontalChange);
        RecenterAxis(ref _camVertical, CamVerticalChange);
    }
    
    /// <summary>
    /// Shared reset for an axis: the field is taken by ref so the stored value and the notification
    /// change together.
    /// </summary>
    private void RecenterAxis(ref float newValue, Action<float> changeMethod)
    {
        // Skipping zero keeps listeners from getting a duplicate 0; a stick already at rest
        // produces no call, while a stored -0.4 is set to 0 and reported as 0.
        if (newValue == 0)
            return;
        newValue = 0;
        // The delegate is null when nothing subscribed, hence the null-conditional call.
        changeMethod?.Invoke(0);
    }
    
    /// <summary>
    /// Button counterpart of RecenterAxis: only a held button is set to false and reported.
    /// </summary>
    private void RecenterButton(ref bool newValue, Action<bool> changeMethod)
    {
        if(!newValue)
            return;
        newValue = false;
        changeMethod?.Invoke(false);
    }
    
    /// <summary>
    /// Common path for every axis callback. The value is stored before the listener runs, and the
    /// listener runs before any platform switch, so on the first input from a new map the listener
    /// still sees the old CurrentPlatform.
    /// </summary>
    private void DoChangeAxis(InputAction.CallbackContext context, ref float newValue, Action<float> changeMethod)
    {
        // Performed delivers the current axis value, and the canceled phase reads 0, which is how
        // releasing a key or centring a stick reaches the listener.
        newValue = context.ReadValue<float>();
        // Forwarded even when it equals the previous value; unlike the recenter path there is no
        // change check here.
        changeMethod?.Invoke(newValue);

        // Both lookups use the map that raised the callback; a map name missing from
        // _platformsDict throws here.
        if (_platformsDict[context.action.actionMap.name] != _currentPlatform)
        {
            // Updated before the event fires, so OnPlatformChanged handlers reading
            // CurrentPlatform see the new value.
            _currentPlatform = _platformsDict[context.action.actionMap.name];
            Debug.Log("Platform changed: " + _currentPlatform);
            OnPlatformChanged?.Invoke(_currentPlatform);
        }
     }
    
    /// <summary>
    /// Same flow as DoChangeAxis for buttons, with the float reading turned into a bool.
    /// </summary>
    private void DoChangeButton(InputAction.CallbackContext context, ref bool newValue, Action<bool> changeMethod)
    {
        // Any non-zero reading counts as held: 1 and 0.3 both give true, and only exactly 0, as
        // from canceled, gives false.
        newValue = context.ReadValue<float>() == 0 ? false : true;
        // Sent on every callback, so a performed followed by another performed forwards true
        // twice.
        changeMethod?.Invoke(newValue);

        // The same platform check as in DoChangeAxis keeps CurrentPlatform in step with whichever
        // map a button came from.
        if (_platformsDict[context.action.actionMap.name] != _currentPlatform)
        {
            _currentPlatform = _platformsDict[context.action.actionMap.name];
            Debug.Log("Platform changed: " + _currentPlatform);
            OnPlatformChanged?.Invoke(_currentPlatform);
        }
    }
    
    /// <summary>
    /// Each handler below binds one action to its held field and inherited delegate; the same
    /// handler is attached to that action in all four maps, so the field does not record which
    /// device it came from.
    /// </summary>
    private void OnHorizontalChanged(InputAction.CallbackContext obj)
    {
        DoChangeAxis(obj, ref _horizontal, HorizontalChange);
    }
    private void OnVerticalChanged(InputAction.CallbackContext obj)
    {
        DoChangeAxis(obj, ref _vertical, VerticalChange);
    }
        
    /// <summary>
    /// The delegate is read at call time, so listeners added or removed on the base class between
    /// callbacks are respected.
    /// </summary>
    private void OnAttack1Changed(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _attack1Held, Attack1);
    }
    private void OnAttack2Changed(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _attack2Held, Attack2);
    }
    private void OnActionChanged(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _actionHeld, UseAction);
    }
    private void OnSpell1Changed(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _spell1Held, UseSpell1);
    }
    private void OnSpell2Changed(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _spell2Held, UseSpell2);
    }
    private void OnParryChanged(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _parryHeld, UseParry);
    }
    private void OnHealChanged(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _healHeld, UseHeal);
    }
    private void OnDashChanged(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _dashHeld, Dash);
    }
    private void OnJumpChanged(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _jumpHeld, Jump);
    }
    private void OnInventoryChanged(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _inventoryHeld, InventoryPressed);
    }
    private void OnMapChanged(InputAction.CallbackContext obj)
    {
        DoChangeButton(obj, ref _mapHeld, OpenMapPressed);
    }
    
    /// <summary>
    /// Camera handlers use the axis path, so camera input also switches CurrentPlatform.
    /// </summary>
    private void OnCameraHorizontalChanged(InputAction.CallbackContext obj)
    {
        DoChangeAxis(obj, ref _camHorizontal, CamHorizontalChange);
    }
    private void OnCameraVerticalChanged(InputAction.CallbackContext obj)
    {
        DoChangeAxis(obj, ref _camVertical, CamVerticalChange);
    }

    /// <summary>
    /// Unity runs Awake before OnEnable on the same component, so Instance is set by the time the
    /// asset is created.
    /// </summary>
    private void Awake()
    {
        // A later component overwrites this reference without any check.
        _instance = this;
    }
    
    private void OnDestroy()
    {
        // Nulls the static reference so code reading Instance after destruction gets null instead
        // of a destroyed object.
        _instance = null;
    }

    /// <summary>
    /// Runs on every enable, not only the first, so each enable builds a new asset and subscribes
    /// to it.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        // The handlers below are attached to this new asset only, so OnDisable has to detach them
        // from this same instance before the next OnEnable replaces it.
        _playerActionsAsset = new PlayerActionsAsset();

        // Cleared right after the asset is replaced and before any bindings are loaded.
        AssetDatabaseSO.Instance.KeysUI.ClearInputActionCache();
        
        // XBOX map: every action gets its handler on both performed, when a value is present or
        // changes, and canceled, when it returns to rest, which is what lets held fields go back
        // to 0 or false.
        _playerActionsAsset.PlayerActionsGamepadXBOX.MoveHorizontal.performed += OnHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.MoveHorizontal.canceled += OnHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.MoveVertical.performed += OnVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.MoveVertical.canceled += OnVerticalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Attack1.performed += OnAttack1Changed;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Attack1.canceled += OnAttack1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Attack2.performed += OnAttack2Changed;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Attack2.canceled += OnAttack2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Action.performed += OnActionChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Action.canceled += OnActionChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Spell1.performed += OnSpell1Changed;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Spell1.canceled += OnSpell1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Spell2.performed += OnSpell2Changed;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Spell2.canceled += OnSpell2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Parry.performed += OnParryChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Parry.canceled += OnParryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Heal.performed += OnHealChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Heal.canceled += OnHealChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Dash.performed += OnDashChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Dash.canceled += OnDashChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Jump.performed += OnJumpChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Jump.canceled += OnJumpChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Inventory.performed += OnInventoryChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Inventory.canceled += OnInventoryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Map.performed += OnMapChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Map.canceled += OnMapChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.CameraHorizontal.performed += OnCameraHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.CameraHorizontal.canceled += OnCameraHorizontalChanged;

        _playerActionsAsset.PlayerActionsGamepadXBOX.CameraVertical.performed += OnCameraVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.CameraVertical.canceled += OnCameraVerticalChanged;
        
        // PS4 map, wired to the same handlers as XBOX, so both feed the same fields and delegates.
        _playerActionsAsset.PlayerActionsGamepadPS4.MoveHorizontal.performed += OnHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.MoveHorizontal.canceled += OnHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.MoveVertical.performed += OnVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.MoveVertical.canceled += OnVerticalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Attack1.performed += OnAttack1Changed;
        _playerActionsAsset.PlayerActionsGamepadPS4.Attack1.canceled += OnAttack1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Attack2.performed += OnAttack2Changed;
        _playerActionsAsset.PlayerActionsGamepadPS4.Attack2.canceled += OnAttack2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Action.performed += OnActionChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Action.canceled += OnActionChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Spell1.performed += OnSpell1Changed;
        _playerActionsAsset.PlayerActionsGamepadPS4.Spell1.canceled += OnSpell1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Spell2.performed += OnSpell2Changed;
        _playerActionsAsset.PlayerActionsGamepadPS4.Spell2.canceled += OnSpell2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Parry.performed += OnParryChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Parry.canceled += OnParryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Heal.performed += OnHealChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Heal.canceled += OnHealChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Dash.performed += OnDashChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Dash.canceled += OnDashChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Jump.performed += OnJumpChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Jump.canceled += OnJumpChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Inventory.performed += OnInventoryChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Inventory.canceled += OnInventoryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Map.performed += OnMapChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Map.canceled += OnMapChanged;

        _playerActionsAsset.PlayerActionsGamepadPS4.CameraHorizontal.performed += OnCameraHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.CameraHorizontal.canceled += OnCameraHorizontalChanged;

        _playerActionsAsset.PlayerActionsGamepadPS4.CameraVertical.performed += OnCameraVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.CameraVertical.canceled += OnCameraVerticalChanged;
        
        // Switch map, using the same handlers again.
        _playerActionsAsset.PlayerActionsGamepadSwitch.MoveHorizontal.performed += OnHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.MoveHorizontal.canceled += OnHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.MoveVertical.performed += OnVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.MoveVertical.canceled += OnVerticalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Attack1.performed += OnAttack1Changed;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Attack1.canceled += OnAttack1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Attack2.performed += OnAttack2Changed;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Attack2.canceled += OnAttack2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Action.performed += OnActionChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Action.canceled += OnActionChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Spell1.performed += OnSpell1Changed;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Spell1.canceled += OnSpell1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Spell2.performed += OnSpell2Changed;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Spell2.canceled += OnSpell2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Parry.performed += OnParryChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Parry.canceled += OnParryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Heal.performed += OnHealChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Heal.canceled += OnHealChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Dash.performed += OnDashChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Dash.canceled += OnDashChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Jump.performed += OnJumpChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Jump.canceled += OnJumpChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Inventory.performed += OnInventoryChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Inventory.canceled += OnInventoryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Map.performed += OnMapChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Map.canceled += OnMapChanged;

        _playerActionsAsset.PlayerActionsGamepadSwitch.CameraHorizontal.performed += OnCameraHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.CameraHorizontal.canceled += OnCameraHorizontalChanged;

        _playerActionsAsset.PlayerActionsGamepadSwitch.CameraVertical.performed += OnCameraVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.CameraVertical.canceled += OnCameraVerticalChanged;
        
        // Keyboard map; its name must also be a key in _platformsDict for the platform lookup to
        // succeed.
        _playerActionsAsset.PlayerActionsKeyboard.MoveHorizontal.performed += OnHorizontalChanged;
        _playerActionsAsset.PlayerActionsKeyboard.MoveHorizontal.canceled += OnHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.MoveVertical.performed += OnVerticalChanged;
        _playerActionsAsset.PlayerActionsKeyboard.MoveVertical.canceled += OnVerticalChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Attack1.performed += OnAttack1Changed;
        _playerActionsAsset.PlayerActionsKeyboard.Attack1.canceled += OnAttack1Changed;
        
        _playerActionsAsset.PlayerActionsKeyboard.Attack2.performed += OnAttack2Changed;
        _playerActionsAsset.PlayerActionsKeyboard.Attack2.canceled += OnAttack2Changed;
        
        _playerActionsAsset.PlayerActionsKeyboard.Action.performed += OnActionChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Action.canceled += OnActionChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Spell1.performed += OnSpell1Changed;
        _playerActionsAsset.PlayerActionsKeyboard.Spell1.canceled += OnSpell1Changed;
        
        _playerActionsAsset.PlayerActionsKeyboard.Spell2.performed += OnSpell2Changed;
        _playerActionsAsset.PlayerActionsKeyboard.Spell2.canceled += OnSpell2Changed;
        
        _playerActionsAsset.PlayerActionsKeyboard.Parry.performed += OnParryChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Parry.canceled += OnParryChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Heal.performed += OnHealChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Heal.canceled += OnHealChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Dash.performed += OnDashChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Dash.canceled += OnDashChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Jump.performed += OnJumpChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Jump.canceled += OnJumpChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Inventory.performed += OnInventoryChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Inventory.canceled += OnInventoryChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Map.performed += OnMapChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Map.canceled += OnMapChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.CameraHorizontal.performed += OnCameraHorizontalChanged;
        _playerActionsAsset.PlayerActionsKeyboard.CameraHorizontal.canceled += OnCameraHorizontalChanged;

        _playerActionsAsset.PlayerActionsKeyboard.CameraVertical.performed += OnCameraVerticalChanged;
        _playerActionsAsset.PlayerActionsKeyboard.CameraVertical.canceled += OnCameraVerticalChanged;
        
        // Enables every map at once, which is why input from any device reaches the handlers and
        // the platform can switch at runtime.
        _playerActionsAsset.Enable();
        
        // Loaded after Enable, so the saved overrides take effect on the asset that is now active.
        LoadFromFile();
    }

    /// <summary>
    /// Mirror of OnEnable on the asset it created: each subscription there has a matching removal
    /// here using the same method, and all handlers are detached before the asset is disabled.
    /// </summary>
    private void OnDisable()
    {
        // XBOX handlers are removed first, in the same order they were added.
        _playerActionsAsset.PlayerActionsGamepadXBOX.MoveHorizontal.performed -= OnHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.MoveHorizontal.canceled -= OnHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.MoveVertical.performed -= OnVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.MoveVertical.canceled -= OnVerticalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Attack1.performed -= OnAttack1Changed;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Attack1.canceled -= OnAttack1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Attack2.performed -= OnAttack2Changed;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Attack2.canceled -= OnAttack2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Action.performed -= OnActionChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Action.canceled -= OnActionChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Spell1.performed -= OnSpell1Changed;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Spell1.canceled -= OnSpell1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Spell2.performed -= OnSpell2Changed;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Spell2.canceled -= OnSpell2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Parry.performed -= OnParryChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Parry.canceled -= OnParryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Heal.performed -= OnHealChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Heal.canceled -= OnHealChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Dash.performed -= OnDashChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Dash.canceled -= OnDashChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Jump.performed -= OnJumpChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Jump.canceled -= OnJumpChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Inventory.performed -= OnInventoryChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Inventory.canceled -= OnInventoryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.Map.performed -= OnMapChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.Map.canceled -= OnMapChanged;
        
        _playerActionsAsset.PlayerActionsGamepadXBOX.CameraHorizontal.performed -= OnCameraHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.CameraHorizontal.canceled -= OnCameraHorizontalChanged;

        _playerActionsAsset.PlayerActionsGamepadXBOX.CameraVertical.performed -= OnCameraVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadXBOX.CameraVertical.canceled -= OnCameraVerticalChanged;
        
        // PS4 map handlers.
        _playerActionsAsset.PlayerActionsGamepadPS4.MoveHorizontal.performed -= OnHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.MoveHorizontal.canceled -= OnHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.MoveVertical.performed -= OnVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.MoveVertical.canceled -= OnVerticalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Attack1.performed -= OnAttack1Changed;
        _playerActionsAsset.PlayerActionsGamepadPS4.Attack1.canceled -= OnAttack1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Attack2.performed -= OnAttack2Changed;
        _playerActionsAsset.PlayerActionsGamepadPS4.Attack2.canceled -= OnAttack2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Action.performed -= OnActionChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Action.canceled -= OnActionChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Spell1.performed -= OnSpell1Changed;
        _playerActionsAsset.PlayerActionsGamepadPS4.Spell1.canceled -= OnSpell1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Spell2.performed -= OnSpell2Changed;
        _playerActionsAsset.PlayerActionsGamepadPS4.Spell2.canceled -= OnSpell2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Parry.performed -= OnParryChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Parry.canceled -= OnParryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Heal.performed -= OnHealChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Heal.canceled -= OnHealChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Dash.performed -= OnDashChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Dash.canceled -= OnDashChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Jump.performed -= OnJumpChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Jump.canceled -= OnJumpChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Inventory.performed -= OnInventoryChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Inventory.canceled -= OnInventoryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.Map.performed -= OnMapChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.Map.canceled -= OnMapChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.CameraHorizontal.performed -= OnCameraHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.CameraHorizontal.canceled -= OnCameraHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadPS4.CameraVertical.performed -= OnCameraVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadPS4.CameraVertical.canceled -= OnCameraVerticalChanged;
        
        // Switch map handlers.
        _playerActionsAsset.PlayerActionsGamepadSwitch.MoveHorizontal.performed -= OnHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.MoveHorizontal.canceled -= OnHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.MoveVertical.performed -= OnVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.MoveVertical.canceled -= OnVerticalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Attack1.performed -= OnAttack1Changed;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Attack1.canceled -= OnAttack1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Attack2.performed -= OnAttack2Changed;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Attack2.canceled -= OnAttack2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Action.performed -= OnActionChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Action.canceled -= OnActionChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Spell1.performed -= OnSpell1Changed;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Spell1.canceled -= OnSpell1Changed;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Spell2.performed -= OnSpell2Changed;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Spell2.canceled -= OnSpell2Changed;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Parry.performed -= OnParryChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Parry.canceled -= OnParryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Heal.performed -= OnHealChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Heal.canceled -= OnHealChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Dash.performed -= OnDashChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Dash.canceled -= OnDashChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Jump.performed -= OnJumpChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Jump.canceled -= OnJumpChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Inventory.performed -= OnInventoryChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Inventory.canceled -= OnInventoryChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.Map.performed -= OnMapChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.Map.canceled -= OnMapChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.CameraHorizontal.performed -= OnCameraHorizontalChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.CameraHorizontal.canceled -= OnCameraHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsGamepadSwitch.CameraVertical.performed -= OnCameraVerticalChanged;
        _playerActionsAsset.PlayerActionsGamepadSwitch.CameraVertical.canceled -= OnCameraVerticalChanged;
        
        // Keyboard map handlers.
        _playerActionsAsset.PlayerActionsKeyboard.MoveHorizontal.performed -= OnHorizontalChanged;
        _playerActionsAsset.PlayerActionsKeyboard.MoveHorizontal.canceled -= OnHorizontalChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.MoveVertical.performed -= OnVerticalChanged;
        _playerActionsAsset.PlayerActionsKeyboard.MoveVertical.canceled -= OnVerticalChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Attack1.performed -= OnAttack1Changed;
        _playerActionsAsset.PlayerActionsKeyboard.Attack1.canceled -= OnAttack1Changed;
        
        _playerActionsAsset.PlayerActionsKeyboard.Attack2.performed -= OnAttack2Changed;
        _playerActionsAsset.PlayerActionsKeyboard.Attack2.canceled -= OnAttack2Changed;
        
        _playerActionsAsset.PlayerActionsKeyboard.Action.performed -= OnActionChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Action.canceled -= OnActionChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Spell1.performed -= OnSpell1Changed;
        _playerActionsAsset.PlayerActionsKeyboard.Spell1.canceled -= OnSpell1Changed;
        
        _playerActionsAsset.PlayerActionsKeyboard.Spell2.performed -= OnSpell2Changed;
        _playerActionsAsset.PlayerActionsKeyboard.Spell2.canceled -= OnSpell2Changed;
        
        _playerActionsAsset.PlayerActionsKeyboard.Parry.performed -= OnParryChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Parry.canceled -= OnParryChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Heal.performed -= OnHealChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Heal.canceled -= OnHealChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Dash.performed -= OnDashChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Dash.canceled -= OnDashChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Jump.performed -= OnJumpChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Jump.canceled -= OnJumpChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Inventory.performed -= OnInventoryChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Inventory.canceled -= OnInventoryChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.Map.performed -= OnMapChanged;
        _playerActionsAsset.PlayerActionsKeyboard.Map.canceled -= OnMapChanged;
        
        _playerActionsAsset.PlayerActionsKeyboard.CameraHorizontal.performed -= OnCameraHorizontalChanged;
        _playerActionsAsset.PlayerActionsKeyboard.CameraHorizontal.canceled -= OnCameraHorizontalChanged;

        _playerActionsAsset.PlayerActionsKeyboard.CameraVertical.performed -= OnCameraVerticalChanged;
        _playerActionsAsset.PlayerActionsKeyboard.CameraVertical.canceled -= OnCameraVerticalChanged;
        
        // Disables every map; the static asset stays assigned, so SaveToFile and
        // PlayerActionsAssetInstance still reach it until the next OnEnable replaces it.
        _playerActionsAsset.Disable();
    }
}
