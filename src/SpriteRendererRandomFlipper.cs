/*
 * On each enable, flips the required SpriteRenderer on each selected axis with even odds, since
 * the integer Random.Range(0, 2) returns 0 or 1.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererRandomFlipper : MonoBehaviour
{
    [SerializeField] private bool _useX = false;
    [SerializeField] private bool _useY = false;

    private SpriteRenderer _target = null;

    private void Awake()
    {
        _target = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        if(_useX)
            _target.flipX = Random.Range(0, 2) == 0;

        if(_useY)
            _target.flipY = Random.Range(0, 2) == 0;
    }
}
