/*
 * Holds a 2D wind force that other code can read, and subscribes to the enter and exit events of
 * the PlayerTrigger on the same GameObject.
 */
using UnityEngine;

public class PlayerWindZone : MonoBehaviour
{
    [SerializeField]
    private Vector2 _force;
    private PlayerTrigger _trigger;
    private Rigidbody2D _playerRB;
    public Vector2 Force => _force;

    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
    }
    private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
    {
    }

    private void Awake()
    {
        // Needs a PlayerTrigger on this GameObject; OnDestroy removes the same two handlers added
        // here.
        _trigger = GetComponent<PlayerTrigger>();

        _trigger.OnPlayerEnter += OnPlayerEnter;
        _trigger.OnPlayerExit += OnPlayerExit;
    }

    private void OnDestroy()
    {
        _trigger.OnPlayerEnter -= OnPlayerEnter;
        _trigger.OnPlayerExit -= OnPlayerExit;
    }
}
