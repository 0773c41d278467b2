using UnityEngine;

namespace MoonsacrsShaders
{
    public class Foliage : MonoBehaviour
    {
        // Start is called before the first frame update
        private void Start()
        {
            var sprite = GetComponent<SpriteRenderer>();
            var range = sprite.sprite;
            // Sprite's atlas rect as UVs from 0 to 1: a 64x64 rect at (128,0) in a 512x256 texture
            // gives (0.25, 0, 0.375, 0.25).
            var rect = new Vector4(range.textureRect.min.x / range.texture.width,
                                   range.textureRect.min.y / range.texture.height,
                                   range.textureRect.max.x / range.texture.width,
                                   range.textureRect.max.y / range.texture.height);
            // A property block sets _Rect per renderer without creating a separate material copy.
            var prop = new MaterialPropertyBlock();
            sprite.GetPropertyBlock(prop);
            prop.SetVector("_Rect", rect);
            sprite.SetPropertyBlock(prop);
        }
    }
}
