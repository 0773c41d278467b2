using UnityEngine;

/// <summary>
/// Marks the moon of the level background, so that encounters can find it, move it and hide it.
/// It has no behaviour of its own: its users work on its transform and GameObject.
/// </summary>
public class MoonBackground : MonoBehaviour
{
}
