/*
 * When the object starts, this component writes the sprite's rectangle inside its texture to
 * "_Rect" as normalized UV bounds. It uses a material property block, so only this renderer sees
 * the value and the shared material is left unchanged.
 */
using UnityEngine;

namespace MoonsacrsShaders
{
    public class Foliage : MonoBehaviour
    {
        // Start is called before the first frame update
        private void Start()
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();
            var sprite = spriteRenderer.sprite;
            // x and y hold the min UV, z and w the max UV. For example, a 64x32 rect at (128, 0)
            // in a 256x256 texture gives (0.5, 0, 0.75, 0.125).
            var rect = new Vector4(sprite.textureRect.min.x / sprite.texture.width,
                                   sprite.textureRect.min.y / sprite.texture.height,
                                   sprite.textureRect.max.x / sprite.texture.width,
                                   sprite.textureRect.max.y / sprite.texture.height);
            var prop = new MaterialPropertyBlock();
            spriteRenderer.GetPropertyBlock(prop);
            prop.SetVector("_Rect", rect);
            spriteRenderer.SetPropertyBlock(prop);
        }
    }
}
