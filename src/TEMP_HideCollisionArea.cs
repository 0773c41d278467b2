/*
 * Hides the listed tilemap renderers while a player is inside the PlayerTrigger on the same
 * object. They show again when that player's last collider leaves or this component is disabled.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(PlayerTrigger))]
public class TEMP_HideCollisionArea : MonoBehaviour
{
    [SerializeField] private TilemapRenderer[] _renderers = null;

    //CORE METHODS -----
    private void SetVisibility(bool visible)
    {
        foreach (var item in _renderers)
        {
            item.enabled = visible;
        }
    }

    //EVENT HANDLERS ------
    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        SetVisibility(false);
    }

    private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
    {
        SetVisibility(true);
    }

    //UNITY METHODS------
    private void Awake()
    {
        PlayerTrigger trigger = GetComponent<PlayerTrigger>();
        trigger.OnPlayerEnter += OnPlayerEnter;
        trigger.OnPlayerExit += OnPlayerExit;
    }

    /// <summary>
    /// Restores visibility so the tiles are not left hidden if the component is disabled while a
    /// player is inside.
    /// </summary>
    private void OnDisable()
    {
        SetVisibility(true);
    }
}
