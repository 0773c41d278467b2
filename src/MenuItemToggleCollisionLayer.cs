/*
 * Ctrl+O flips one static flag and applies it to every TilemapRenderer found at that moment, so
 * all of them are hidden or shown together.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;

public class MenuItemToggleCollisionLayer : MonoBehaviour
{
    private static bool _enabled = true;

    public static void ToggleCollisionVisibility()
    {
        _enabled = !_enabled;
        foreach (var tilemapRenderer in FindObjectsOfType<TilemapRenderer>())
            tilemapRenderer.enabled = _enabled;
    }

    private void Update()
    {
        // Fires when O is released while left Ctrl is held.
        if (Keyboard.current != null && Keyboard.current.oKey.wasReleasedThisFrame && Keyboard.current.leftCtrlKey.isPressed)
        {
            ToggleCollisionVisibility();
        }
    }
}
