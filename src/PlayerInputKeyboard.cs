/*
 * Polls Unity's legacy Input manager each frame and turns button edges and axis changes into
 * PlayerInputBase callbacks, reporting a value only when it differs from the last one seen. Held
 * flags record each 'down' not yet followed by an 'up', and axis values are cached, so
 * RecenterResetInputs can send exactly the outstanding releases and zeros. The vertical axis also
 * drives UseAction, and the two trigger axes drive the spells through a 0.7 threshold. These share
 * held flags with the matching buttons.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInputKeyboard : PlayerInputBase
{
    #region Variables
    /// <summary>
    /// Last raw movement axis values sent. Update compares new readings against them, so an
    /// unchanged value raises no callback.
    /// </summary>
    private float _horizontal;
    private float _vertical;
    /// <summary>
    /// Last trigger readings. They are kept to detect crossings of the 0.7 threshold and are not
    /// reported as axes.
    /// </summary>
    private float _axisLB;
    private float _axisRB;
    /* Used for outputting 'up' action on recenter */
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

    private float _camHorizontal;
    private float _camVertical;
    #endregion

    #region Public Methods
    /* Forces input component to return the 'up' action if 'down' actions are currently in progress - useful for dialogue, for example */
    public override void RecenterResetInputs()
    {
        /* Must call the base function since it fires proper callbacks for general actions */
        base.RecenterResetInputs();

        // Each value or flag is cleared before its callback, and only active ones raise a
        // callback. Listeners therefore get one release per outstanding press and nothing for idle
        // inputs.
        if (_horizontal != 0)
        {
            // A key still held after this reset no longer matches the cached 0 on the next Update,
            // so it is reported again. While the facade lock is on, that report is dropped.
            _horizontal = 0;
            HorizontalChange(_horizontal);
        }

        if(_vertical != 0)
        {
            _vertical = 0;
            VerticalChange(_vertical);
        }
        // Triggers are zeroed without a callback because they are never reported directly. Any
        // spell they held is released below through the spell flags. A trigger still past 0.7 on
        // the next Update fires the spell press again.
        _axisLB = _axisRB = 0;

        if (_attack1Held == true)
        {
            _attack1Held = false;
            Attack1(false);
        }

        if (_attack2Held == true)
        {
            _attack2Held = false;
            Attack2(false);
        }

         if (_actionHeld == true)
        {
            _actionHeld = false;
            UseAction(false);
        }

        if (_spell1Held == true)
        {
            _spell1Held = false;
            UseSpell1(false);
        }

         if (_spell2Held == true)
        {
            _spell2Held = false;
            UseSpell2(false);
        }

        if (_parryHeld == true)
        {
            _parryHeld = false;
            UseParry(false);
        }

        if (_inventoryHeld == true)
        {
            _inventoryHeld = false;
            InventoryPressed(false);
        }

        if(_healHeld == true)
        {
            _healHeld = false;
            UseHeal(false);
        }

        if(_dashHeld == true)
        {
            _dashHeld = false;
            Dash(false);
        }

        if(_jumpHeld == true)
        {
            _jumpHeld = false;
            Jump(false);
        }

        if(_mapHeld == true)
        {
            _mapHeld = false;
            OpenMapPressed(false);
        }

        if(_camHorizontal != 0)
        {
            _camHorizontal = 0;
            CamHorizontalChange(_camHorizontal);
        }

        if(_camVertical != 0)
        {
            _camVertical = 0;
            CamVerticalChange(_camVertical);
        }
    }
    #endregion

    #region Unity Lifecycle
    private void Update()
    {
        #region Inventory
        // For each button, down is checked before up. Both are single-frame edge events, so a
        // button that stays held raises nothing between them.
        if (Input.GetButtonDown("Inventory"))
        {
            _inventoryHeld = true;
            InventoryPressed(true);
        }
        if (Input.GetButtonUp("Inventory"))
        {
            _inventoryHeld = false;
            InventoryPressed(false);
        }
        #endregion

        #region OpenMap
        if (Input.GetButtonDown("OpenMap"))
        {
            _mapHeld = true;
            OpenMapPressed(true);
        }
        if (Input.GetButtonUp("OpenMap"))
        {
            _mapHeld = false;
            OpenMapPressed(false);
        }
        #endregion

        #region Horizontal
        // GetAxisRaw skips smoothing, so a keyboard reading jumps straight between -1, 0 and 1,
        // and each key change gives one callback.
        float horiz = Input.GetAxisRaw("Horizontal");
        if (horiz != _horizontal)
        {
            _horizontal = horiz;
            HorizontalChange(_horizontal);
        }
        #endregion
        #region Vertical
        /* Buttons/axes work differently with keyboards (since D-pad works the same). So we need to translate normal up/down values into actions, but only if they change */
        float vert = Input.GetAxisRaw("Vertical");
        if (vert != _vertical)
        {
            // Crossing from zero or below to above zero presses UseAction, for example going from
            // 0 to 1. Going from 1 to 0 or to -1 releases it. Moving between two positive values,
            // such as 0.4 to 0.9, updates the axis without a second press.
            if (vert > 0 && _vertical <= 0)
            {
                _actionHeld = true;
                UseAction(true);
            }
            else if (vert <= 0 && _vertical > 0 && _actionHeld == true)
            {
                // The _actionHeld check skips this release when the UseAction button has already
                // cleared the shared flag, so listeners never get two ups for one down.
                _actionHeld = false;
                UseAction(false);
            }

            _vertical = vert;
            VerticalChange(_vertical);
        }
        #endregion

        #region Jump
        if (Input.GetButtonDown("Jump"))
        {
            _jumpHeld = true;
            Jump(true);
        }
        if (Input.GetButtonUp("Jump"))
        {
            _jumpHeld = false;
            Jump(false);
        }
        #endregion
        #region Attack1
        if (Input.GetButtonDown("Attack1"))
        {
            _attack1Held = true;
            Attack1(true);
        }
        if (Input.GetButtonUp("Attack1"))
        {
            _attack1Held = false;
            Attack1(false);
        }
        #endregion
        #region Attack2
        if (Input.GetButtonDown("Attack2"))
        {
            _attack2Held = true;
            Attack2(true);
        }
        if (Input.GetButtonUp("Attack2"))
        {
            _attack2Held = false;
            Attack2(false);
        }
        #endregion
        #region Dash
        if (Input.GetButtonDown("Roll"))
        {
            _dashHeld = true;
            Dash(true);
        }
        if (Input.GetButtonUp("Roll"))
        {
            _dashHeld = false;
            Dash(false);
        }
        #endregion
        #region UseHeal
        if (Input.GetButtonDown("UseHeal"))
        {
            _healHeld = true;
            UseHeal(true);
        }
        if (Input.GetButtonUp("UseHeal"))
        {
            _healHeld = false;
            UseHeal(false);
        }
        #endregion

        #region UseAction
        // Shares _actionHeld with the vertical axis, so either source can press UseAction and
        // either one can clear the flag.
        if (Input.GetButtonDown("UseAction"))
        {
            _actionHeld = true;
            UseAction(true);
        }
        if (Input.GetButtonUp("UseAction"))
        {
            _actionHeld = false;
            UseAction(false);
        }
        #endregion
        #region UseSpell1
        if (Input.GetButtonDown("UseSpell1"))
        {
            _spell1Held = true;
            UseSpell1(true);
        }
        if (Input.GetButtonUp("UseSpell1"))
        {
            _spell1Held = false;
            UseSpell1(false);
        }
        #endregion
        #region UseSpell2
        if (Input.GetButtonDown("UseSpell2"))
        {
            _spell2Held = true;
            UseSpell2(true);
        }
        if (Input.GetButtonUp("UseSpell2"))
        {
            _spell2Held = false;
            UseSpell2(false);
        }
        #endregion
        #region Parry
        if (Input.GetButtonDown("Parry"))
        {
            _parryHeld = true;
            UseParry(true);
        }
        if (Input.GetButtonUp("Parry"))
        {
            _parryHeld = false;
            UseParry(false);
        }
        #endregion
        #region AxisLB (for UseSpell1)
        float axisLB = Input.GetAxis("AxisLB");
        if (axisLB != _axisLB)
        {
            // Worked example: readings of 0.5, 0.8, 0.75 and 0.6 give a press at 0.8 and nothing
            // at 0.75, because both sides are above 0.7. The release comes at 0.6.
            if (axisLB > 0.7f && _axisLB <= 0.7f)
            {
                _spell1Held = true;
                UseSpell1(true);
            }
            else if (axisLB <= 0.7f && _axisLB > 0.7f && _spell1Held == true)
            {
                // This release is skipped when the UseSpell1 button has already cleared the shared
                // _spell1Held flag.
                _spell1Held = false;
                UseSpell1(false);
            }
            // The reading is stored on every change, including changes that cross nothing, so the
            // next crossing is measured from the latest reading.
            _axisLB = axisLB;
        }
        #endregion
        #region AxisRB (for UseSpell2)
        // Same 0.7 threshold handling as AxisLB: only crossing the threshold sends a press or release.
        float axisRB = Input.GetAxis("AxisRB");
        if (axisRB != _axisRB)
        {
            if (axisRB > 0.7f && _axisRB <= 0.7f)
            {
                _spell2Held = true;
                UseSpell2(true);
            }
            else if (axisRB <= 0.7f && _axisRB > 0.7f && _spell2Held == true)
            {
                _spell2Held = false;
                UseSpell2(false);
            }
            _axisRB = axisRB;
        }
        #endregion

        #region CamHorizontal
        /* I could've placed CamHorizontal and CamVertical in the block above, but with the below math these do not require any extra handling, so I tought I'd leave them out for readabiltity */
        float camHoriz = Input.GetAxisRaw("CamHorizontal");
        // Camera axes are passed through whenever they change, with no threshold or action
        // mapping.
        if (camHoriz != _camHorizontal)
        {
            _camHorizontal = camHoriz;
            CamHorizontalChange(_camHorizontal);
        }
        #endregion
        #region CamVertical
        float camVert = Input.GetAxisRaw("CamVertical");
        if (camVert != _camVertical)
        {
            _camVertical = camVert;
            CamVerticalChange(_camVertical);
        }
        #endregion
    }
    #endregion
}
