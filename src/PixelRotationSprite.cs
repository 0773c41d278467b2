using UnityEngine;

/// <summary>
/// Marks a sprite that is drawn with the pixel-rotation material (set up together by
/// SimpleRotatorCurve's editor action): the material rotates the pixels, so the component needs
/// no runtime logic of its own.
/// </summary>
public class PixelRotationSprite : MonoBehaviour
{
}
