using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Menu input from the Unity Input System. It turns UIActionsAsset callbacks into plain C# events.
/// </summary>
public class PlayerInputNewUI : Singleton<PlayerInputNewUI>
{
    #region Variables
    // Input actions
    private UIActionsAsset _inputs;
    #endregion

    #region Public Methods
    /// <summary>
    /// Adds or removes the callbacks while the action asset stays enabled. Calling it twice with
    /// true subscribes every handler twice, so each press fires twice.
    /// </summary>
    public void SetEnabled(bool value)
    {
        if(_inputs == null)
        {
            // _inputs is only created in OnEnable, so calling this before the component is first
            // enabled ends here.
            Debug.LogError("PlayerInputNewUI::SetEnabled() - _inputs is null");
            return;
        }
        
        Debug.Log("<color=pink>ENABLING UI:</color> " + value);

        if (value)
            SubscribeEvents();
        else
            UnsubscribeEvents();
    }
    #endregion
    #region Private Methods
    [ContextMenu("enable")]
    private void SubscribeEvents()
    {
        // From now on as they've enabled the UI controls we start getting input form the UI
        _inputs.UI.Submit.performed += OnSubmitInput;
        _inputs.UI.Alternate.performed += OnAlternateInput;
        _inputs.UI.Cancel.performed += OnCancelInput;

        _inputs.UI.Inventory.performed += OnInventoryInput;
        _inputs.UI.Map.performed += OnMapInput;

        _inputs.UI.CategoryLeft.performed += OnCategoryLeftInput;
        _inputs.UI.CategoryRight.performed += OnCategoryRightInput;

        _inputs.UI.SubCategoryLeft.performed += OnSubCategoryLeftInput;
        _inputs.UI.SubCategoryRight.performed += OnSubCategoryRightInput;

        _inputs.UI.Move.performed += OnMoveInput;
        // Canceled is also subscribed, so listeners get Vector2.zero when the stick or keys are
        // let go. Without it the last direction would stay.
        _inputs.UI.Move.canceled += OnMoveInput;

        _inputs.UI.MoveMap.performed += OnMoveMapInput;
        _inputs.UI.MoveMap.canceled += OnMoveMapInput;

        _inputs.UI.DeveloperMenu.performed += OnDeveloperMenuInput;
    }

    [ContextMenu("disable")]
    private void UnsubscribeEvents()
    {
        _inputs.UI.Submit.performed -= OnSubmitInput;
        _inputs.UI.Alternate.performed -= OnAlternateInput;
        _inputs.UI.Cancel.performed -= OnCancelInput;

        _inputs.UI.Inventory.performed -= OnInventoryInput;
        _inputs.UI.Map.performed -= OnMapInput;

        _inputs.UI.CategoryLeft.performed -= OnCategoryLeftInput;
        _inputs.UI.CategoryRight.performed -= OnCategoryRightInput;

        _inputs.UI.SubCategoryLeft.performed -= OnSubCategoryLeftInput;
        _inputs.UI.SubCategoryRight.performed -= OnSubCategoryRightInput;

        _inputs.UI.Move.performed -= OnMoveInput;
        _inputs.UI.Move.canceled -= OnMoveInput;

        _inputs.UI.MoveMap.performed -= OnMoveMapInput;
        _inputs.UI.MoveMap.canceled -= OnMoveMapInput;

        _inputs.UI.DeveloperMenu.performed -= OnDeveloperMenuInput;
    }
    #endregion

    #region Events & Delegates
    // When the user presses a UI button this will get called
    private void OnSubmitInput(InputAction.CallbackContext obj)
    {
        // Button actions read as a float. Zero is ignored, so only the pressed state raises the
        // event.
        if(obj.ReadValue<float>() != 0)
            OnSubmitPressed?.Invoke();
    }
    // When the user presses the alternate button which is usually used to navigate between various UI parts
    private void OnAlternateInput(InputAction.CallbackContext obj)
    {
        bool pressedDown = obj.ReadValue<float>() != 0;

        if(pressedDown)
            OnAlternatePressed?.Invoke();

        // Fires on both press and release, for listeners that need to track a hold.
        OnAlternatePressedOnOff?.Invoke(pressedDown);
    }
    // When the user presses the cancel button key this will get called
    private void OnCancelInput(InputAction.CallbackContext obj)
    {
        if(obj.ReadValue<float>() != 0)
            OnCancelPressed?.Invoke();
    }
    // When the user presses the inventory button key this will get called
    private void OnInventoryInput(InputAction.CallbackContext obj) 
    {
        if(obj.ReadValue<float>() != 0)
            OnInventoryPressed?.Invoke();
    }
    // When the user presses a map button key this will get called
    private void OnMapInput(InputAction.CallbackContext obj)
    {
        if(obj.ReadValue<float>() != 0)
            OnMapPressed?.Invoke();
    }
    // When the user presses category left button this will get called
    private void OnCategoryLeftInput(InputAction.CallbackContext obj)
    {
        if(obj.ReadValue<float>() != 0)
            OnCategoryLeftPressed?.Invoke();
    }
    // When the user presses category right button this will get called
    private void OnCategoryRightInput(InputAction.CallbackContext obj)
    {
        if(obj.ReadValue<float>() != 0)
            OnCategoryRightPressed?.Invoke();
    }
    // When the user presses sub category left button this will get called
    private void OnSubCategoryLeftInput(InputAction.CallbackContext obj)
    {
        if(obj.ReadValue<float>() != 0)
            OnSubCategoryLeftPressed?.Invoke();
    }
    // When the user presses sub category right button this will get called
    private void OnSubCategoryRightInput(InputAction.CallbackContext obj)
    {
        if(obj.ReadValue<float>() != 0)
            OnSubCategoryRightPressed?.Invoke();
    }
    // When the user movement keys get changed this will get called, like when pressing an arrow key or a joystick
    private void OnMoveInput(InputAction.CallbackContext obj)
    {
        OnMoveChanged?.Invoke(obj.ReadValue<Vector2>());
    }
    private void OnMoveMapInput(InputAction.CallbackContext obj)
    {
        OnMoveMapChanged?.Invoke(obj.ReadValue<Vector2>());
    }
    private void OnDeveloperMenuInput(InputAction.CallbackContext obj)
    {
        if(obj.ReadValue<float>() != 0)
            OnDeveloperMenuPressed?.Invoke();
    }

    /* "Normal" events and delegates, implemented due to "old UI" painpoints */
    public event Action OnSubmitPressed;
    public event Action OnAlternatePressed;
    public event Action<bool> OnAlternatePressedOnOff;
    public event Action OnCancelPressed;
    public event Action OnInventoryPressed;
    public event Action OnMapPressed;
    public event Action OnCategoryLeftPressed;
    public event Action OnCategoryRightPressed;
    public event Action OnSubCategoryLeftPressed;
    public event Action OnSubCategoryRightPressed;
    public event Action<Vector2> OnMoveChanged;
    public event Action<Vector2> OnMoveMapChanged;
    public event Action OnDeveloperMenuPressed;
    #endregion

    #region Unity Lifecycle
    private void Awake()
    {
        RegisterSingleton(this);
    }

    // Upon enabling this component
    private void OnEnable()
    {
        // A new asset is created on every enable. OnDisable unsubscribes from the current one
        // before it is replaced, so old callbacks do not pile up.
        _inputs = new UIActionsAsset();
        SubscribeEvents();
        _inputs.Enable();
    }

    // Upon disabling this component
    private void OnDisable()
    {
        // Unsubscribes before disabling, so that disabling does not send canceled callbacks to
        // OnMoveInput.
        UnsubscribeEvents();
        _inputs.Disable();
    }
    #endregion
}
