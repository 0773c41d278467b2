/*
 * Writes the sprite's atlas rectangle into its material's _Rect vector as 0..1 bounds (min x, min
 * y, max x, max y), once at Start.
 */
using UnityEngine;

public class BurnFader : MonoBehaviour
{
    void Setup()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        var sprite = sr.sprite;
        // Dividing pixel bounds by texture size normalizes them; e.g. a 64x64 rect at (128, 0) in
        // a 256x256 atlas gives (0.5, 0, 0.75, 0.25).
        var controlMask = new Vector4(sprite.textureRect.min.x / sprite.texture.width,
                                      sprite.textureRect.min.y / sprite.texture.height,
                                      sprite.textureRect.max.x / sprite.texture.width,
                                      sprite.textureRect.max.y / sprite.texture.height);
        sr.material.SetVector("_Rect", controlMask);
    }

    void Start()
    {
        Setup();
    }
}
