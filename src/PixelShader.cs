/*
 * Keeps the sprite material's _position at this object's camera viewport position after each
 * frame's movement, and sets _pixelCount once at Start.
 */
using UnityEngine;

public class PixelShader : MonoBehaviour
{
    private Material _material;

    void UpdateViewportPosition()
    {
        Vector2 pos = transform.position;
        // Viewport space maps the visible area to 0..1, and z is dropped by the Vector2
        // assignment.
        pos = Camera.main.WorldToViewportPoint(pos);
        _material.SetVector("_position", pos);
    }

    void Awake()
    {
        _material = GetComponent<SpriteRenderer>().material;
        UpdateViewportPosition();
    }

    void Start()
    {
        _material.SetVector("_pixelCount", Singleton<CameraController>.Instance.PixelCount);
    }

    void LateUpdate()
    {
        UpdateViewportPosition();
    }
}
