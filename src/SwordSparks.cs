/*
 * Activates the linked object whenever any trigger enters. On Awake, it moves the rigidbody to the
 * point hit by a short downward cast of 0.32 units against level collisions.
 */
using UnityEngine;

public class SwordSparks : MonoBehaviour
{
    [SerializeField] private GameObject _toEnable;
    [SerializeField] private Rigidbody2D _rb;

    private void OnTriggerEnter2D(Collider2D trigger)
    {
        _toEnable.SetActive(true);
    }

    private void Awake()
    {
        if(Physics2D.Raycast(transform.position, Vector2.down, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 0.32f) > 0)
        {
            _rb.position = Constants.Physics.RaycastHit2DPool[0].point; 
        }
    }
}
