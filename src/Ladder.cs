/*
 * Lets a player climb a ladder inside a trigger zone. PlayerTrigger events (enter, vertical input,
 * jump) decide when to attach. AttachPlayer snaps the pawn onto the ladder, turns off its physics
 * collisions and starts a coroutine that moves the body every fixed step from the last recorded
 * vertical input. DetachPlayer undoes this in one of three ways: it places the player at the drop
 * point at the top, releases the player in place, or hands off to a jump. Setup is an editor menu
 * action that lays out the rail, drop point, trigger collider and tiled sprite from the top
 * margin.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(PlayerTrigger))]
public class Ladder : MonoBehaviour
{
    [SerializeField]
    private Transform _topMargin;

    [SerializeField] 
    private Transform _pointTopRail;

    [SerializeField] 
    private Transform _dropTop;

    [SerializeField]
    private bool _toLeft;

    [SerializeField]
    private bool _autoExitTop = true;

    [SerializeField]
    private bool _autoExitBottom = true;

    /// <summary>
    /// Non-null while a player is attached, and AttachPlayer refuses a second player until
    /// DetachPlayer clears it.
    /// </summary>
    private PlayerController _attachedPlayer;
    private Rigidbody2D _attachedBody;

    private PlayerTrigger _trigger;

    /// <summary>
    /// Holds the latest vertical axis value from the trigger events. CMoveOnLadder reads it every
    /// fixed step, and DetachPlayer resets it to zero.
    /// </summary>
    private float _playerVerticalInput;
    private Coroutine _moveCoroutine;
    /// <summary>
    /// Set on both attach and detach, so OnPlayerJumpInput ignores jumps for 0.5 seconds after
    /// either one.
    /// </summary>
    private float _lastAttachTimestamp;

    /// <summary>
    /// CMoveOnLadder writes these only while there is vertical input, so they keep their last
    /// values while the input is zero.
    /// </summary>
    public bool MoveUpAvailable { get; set; }
    public bool MoveDownAvailable { get; set; }

    public Transform TopMargin => _topMargin;

    public void AttachPlayer(PlayerController player)
    {
        if (_attachedPlayer != null)
            return;

        _lastAttachTimestamp = Time.time;

        _attachedPlayer = player;
        _attachedBody = _attachedPlayer.PlayerPawn.UnitRigidBody;
        _attachedPlayer.PlayerPawn.SetFlipLeft(_toLeft, true);
        _attachedPlayer.UnitPawn.PhysicsColliding = false;
        // X is offset from the ladder pivot toward the side the ladder faces. Y is clamped between
        // the ladder base and 0.08 below the top rail, e.g. base 0, rail 2.44 and player at 3 give
        // Y 2.36.
        _attachedBody.position = new Vector2(transform.position.x + Constants.Animations.LadderOffsetX * (_toLeft ? 1 : -1), Mathf.Clamp(_attachedBody.position.y, transform.position.y, _pointTopRail.transform.position.y - 0.08f));
        _attachedPlayer.SetOnLadder(true, 0, this);

        // The coroutine caches the body position when it starts, so the snap above must happen
        // first.
        _moveCoroutine = StartCoroutine(CMoveOnLadder());
    }

    public void DetachPlayer(int direction, bool isJump)
    {
        if (_moveCoroutine != null)
        {
            StopCoroutine(_moveCoroutine);
            _moveCoroutine = null;
        }

        _lastAttachTimestamp = Time.time;

        _attachedPlayer.SetOnLadder(false, direction, null);

        _attachedPlayer.UnitPawn.PhysicsColliding = true;
        _attachedBody.velocity = Vector2.zero;

        // A jump hands movement back to the player. Direction 1, the top exit, moves the body to
        // the drop point beside the rail top at z -1. Any other direction leaves the body where it
        // is.
        if (isJump)
        {
            _attachedPlayer.JumpFromLadder();
        }
        else if (direction == 1)
        {
            var pos = _dropTop.position;
            pos.z = -1.0f;
            _attachedBody.transform.position = pos;
            _attachedBody.velocity = Vector2.zero;
        }

        _attachedBody = null;
        _attachedPlayer = null;

        // Cleared so that a stale axis value does not drive the next attach.
        _playerVerticalInput = 0.0f;
    }

    [ContextMenu("Setup")]
    public void Setup()
    {
        if (_topMargin == null || _dropTop == null || _pointTopRail == null)
        {
            Debug.LogError("Ladder: something isn't assigned");
            return;
        }

        // Puts the rail 0.56 below the top margin and the drop point 0.4 to the side at margin
        // height. E.g. base y 0 and margin y 3 give rail 2.44, drop point 3, a 0.32 by 3 trigger
        // offset up by 1.5, and a sprite 0.16 wide and 3 tall.
        _pointTopRail.position = new Vector2(transform.position.x, _topMargin.position.y - 0.56f);
        _dropTop.position = _pointTopRail.position + new Vector3(0.4f * (_toLeft ? -1 : 1), 0.56f);

        var boxCollider = GetComponent<BoxCollider2D>();
        if (boxCollider == null)
            boxCollider = gameObject.AddComponent(typeof(BoxCollider2D)) as BoxCollider2D;

        boxCollider.size = new Vector2(0.32f, _dropTop.position.y - transform.position.y);
        // Offsetting by half the height makes the box start at the ladder pivot and extend upward.
        boxCollider.offset = new Vector2(0, boxCollider.size.y / 2.0f);
        boxCollider.isTrigger = true;

        var spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.drawMode = SpriteDrawMode.Tiled;
        spriteRenderer.size = new Vector2(0.16f, _topMargin.position.y - transform.position.y);
    }

    private IEnumerator CMoveOnLadder()
    {
        // Position is accumulated in this local copy rather than re-read from the body each step.
        var newPos = (Vector3)_attachedBody.position;
        while (true)
        {
            if (_playerVerticalInput != 0.0f)
            {
                var currentMove = Time.deltaTime * Constants.Physics.LadderClimbSpeed;
                // Each flag tests whether one more step stays within the range from 0.08 below the
                // base up to the top rail.
                MoveUpAvailable = newPos.y + currentMove < _pointTopRail.position.y;
                MoveDownAvailable = newPos.y - currentMove > transform.position.y - 0.08f;

                if (_playerVerticalInput > 0.0f && MoveUpAvailable)
                {
                    newPos.y += currentMove;
                }
                else if (_playerVerticalInput < 0.0f && MoveDownAvailable)
                {
                    newPos.y -= currentMove;
                }
            }
            // Zeroing velocity after MovePosition means the body carries no speed from one step to
            // the next.
            _attachedBody.MovePosition(newPos);
            _attachedBody.velocity = Vector2.zero;

            // When climbing is blocked at an end and auto-exit is on, the player is detached.
            // DetachPlayer stops this coroutine and resets the input to zero, so the bottom check
            // below cannot also fire in the same step.
            if (_playerVerticalInput > 0.0f && _autoExitTop && !MoveUpAvailable)
            {
                DetachPlayer(1, false);
            }

            if (_playerVerticalInput < 0.0f && _autoExitBottom && !MoveDownAvailable)
            {
                DetachPlayer(-1, false);
            }

            // Each climbing step is timed to the physics update.
            yield return new WaitForFixedUpdate();
        }
    }

    private void OnPlayerUse(PlayerTrigger trigger, PlayerController player)
    {
        // Attaches only when no player is on this ladder and the pawn reports it can climb.
        if (_attachedPlayer == null && player.PlayerPawn.IsAvailableForLadder)
        {
            AttachPlayer(player);
        }
    }

    private void OnPlayerVerticalInput(PlayerTrigger trigger, PlayerController player, float axisValue)
    {
        if (axisValue != 0.0f && _attachedPlayer == null && player.PlayerPawn.IsAvailableForLadder)
        {
            // Pressing down attaches only when the player is more than 0.08 from the ladder base.
            // Pressing up attaches only when the player is more than 0.08 from the top margin
            // height. A player standing at that end is therefore not attached by input that points
            // past it.
            var enterCondition = false;
            if (axisValue < 0.0f)
                enterCondition = Mathf.Abs(player.transform.position.y - transform.position.y) > 0.08f;
            else
                enterCondition = Mathf.Abs(player.transform.position.y - _topMargin.position.y) > 0.08f;
            
            if (enterCondition)
                AttachPlayer(player);
        }

        // Stored even when nothing attaches, because the climbing coroutine reads this field.
        _playerVerticalInput = axisValue;
    }

    private void OnPlayerJumpInput(PlayerTrigger trigger, PlayerController player)
    {
        // A jump while attached detaches the player once the 0.5 second cooldown has passed. A
        // jump while airborne grabs the ladder instead, copying the current vertical input so that
        // climbing continues at once.
        if (_attachedBody != null && Time.time > (_lastAttachTimestamp + 0.5f))
        {
            DetachPlayer(0, true);
        }
        else if (player.PlayerPawn.InAir && Time.time > (_lastAttachTimestamp + 0.5f) && player.PlayerPawn.IsAvailableForLadder)
        {
            _playerVerticalInput = player.PlayerPawn.VerticalInput;
            AttachPlayer(player);
        }
    }

    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        // Uses the same end-distance rule as OnPlayerVerticalInput, for a player who is already
        // holding a direction on entering the trigger.
        if (player.PlayerPawn.VerticalInput != 0.0f && player.PlayerPawn.IsAvailableForLadder)
        {
            var enterCondition = false;
            if (player.PlayerPawn.VerticalInput < 0.0f)
                enterCondition = Mathf.Abs(player.transform.position.y - transform.position.y) > 0.08f;
            else
                enterCondition = Mathf.Abs(player.transform.position.y - _topMargin.position.y) > 0.08f;
            
            if (enterCondition)
            {
                // Set before attaching so the coroutine moves the player from its very first step.
                _playerVerticalInput = player.PlayerPawn.VerticalInput;
                AttachPlayer(player);
            }
        }
    }

    private void Awake()
    {
        _trigger = GetComponent<PlayerTrigger>();
        // Subscribed in Awake and unsubscribed in OnDestroy, so the handlers live exactly as long
        // as the component.
        _trigger.OnPlayerJump += OnPlayerJumpInput;
        _trigger.OnPlayerVerticalInput += OnPlayerVerticalInput;
        _trigger.OnPlayerEnter += OnPlayerEnter;
    }

    private void OnDestroy()
    {
        _trigger.OnPlayerJump -= OnPlayerJumpInput;
        _trigger.OnPlayerVerticalInput -= OnPlayerVerticalInput;
        _trigger.OnPlayerEnter -= OnPlayerEnter;
    }

    private void OnDrawGizmosSelected()
    {
        // Draws the climbable span from the pivot to the rail and marks the drop point.
        Gizmos.color = Color.magenta;

        if (_pointTopRail)
        {
            Gizmos.DrawLine(transform.position, _pointTopRail.position);
        }
            
        if (_dropTop)
        {
            Gizmos.DrawCube(_dropTop.position, Vector3.one * 0.08f);
        }
    }
}
