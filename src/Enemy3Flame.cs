using UnityEngine;

/// <summary>
/// Flame wave that runs along the ground in the thrower's facing direction at a constant speed,
/// burning what it passes through its DamagingTrigger child, until its lifetime is over.
/// </summary>
public class Enemy3Flame : MonoBehaviour
{
    private Vector2 _velocity;
    private float _dieTime;

    /// <param name="left">Travel to the left; the whole flame, damager included, is mirrored.</param>
    public void Init(float speed, float lifetime, bool left)
    {
        _velocity = new Vector2(left ? -speed : speed, 0f);
        if (left)
        {
            Vector3 scale = transform.localScale;
            scale.x = -Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
        _dieTime = Time.time + lifetime;
    }

    private void Update()
    {
        if (Time.time > _dieTime)
        {
            Destroy(gameObject);
            return;
        }
        transform.position += (Vector3)(_velocity * Time.deltaTime);
    }
}
