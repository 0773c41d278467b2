using UnityEngine;

/// <summary>
/// Burst of body pieces spawned when something is torn apart: each piece is a Rigidbody2D under
/// this object. The spawner passes on its own motion and facing.
/// </summary>
public class GibsController : MonoBehaviour
{
    /// <summary>
    /// Adds the velocity to every piece, on top of what the piece already has.
    /// </summary>
    public void SetInheritedVelocity(Vector2 velocity)
    {
        Rigidbody2D[] pieces = GetComponentsInChildren<Rigidbody2D>(true);
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i].velocity += velocity;
        }
    }

    /// <summary>
    /// Mirrors the whole burst horizontally (true) or restores it (false).
    /// </summary>
    public void SetFlipX(bool flipX)
    {
        Vector3 scale = transform.localScale;
        scale.x = flipX ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        transform.localScale = scale;
    }
}
