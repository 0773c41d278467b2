using UnityEngine;

public class FlowMap : MonoBehaviour
{
    void Start()
    {   
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        var sprite = sr.sprite;
        var uvRect = new Vector4(sprite.textureRect.min.x / sprite.texture.width,
                                       sprite.textureRect.min.y / sprite.texture.height,
                                       sprite.textureRect.max.x / sprite.texture.width,
                                       sprite.textureRect.max.y / sprite.texture.height);
        // Property block keeps the shared material untouched, unlike BurnFader, which writes to
        // the material.
        var mpb = new MaterialPropertyBlock();
        sr.GetPropertyBlock(mpb);
        mpb.SetVector("_Rect", uvRect);
        sr.SetPropertyBlock(mpb);
    }
}
