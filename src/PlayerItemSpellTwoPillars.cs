/*
 * Snaps the object to the ground when enabled: it casts down up to 0.72 units and moves to the
 * first hit point, keeping its own z, and with no hit it stays where it is.
 */
using UnityEngine;

public class PlayerItemSpellTwoPillars : MonoBehaviour
{
    private void OnEnable()
    {
        var contactPos = transform.position;

        if (Physics2D.Raycast(transform.position, Vector2.down,
                Constants.Physics.LevelCollisionsContactFilter,
                Constants.Physics.RaycastHit2DPool, .72f) > 0)
        {
            contactPos = Constants.Physics.RaycastHit2DPool[0].point;
        }
        contactPos.z = transform.position.z;
        transform.position = contactPos;
    }
}
