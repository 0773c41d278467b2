/*
 * Drives a fog sprite material. Awake takes the SpriteRenderer's material, and Init writes both
 * textures, the texture scale, the scroll speed, the blur and mask thresholds and a debug value
 * into its shader properties.
 */
using UnityEngine;

public class FogShader : MonoBehaviour
{
    [SerializeField]
    private Texture2D _mask;
    [SerializeField]
    private Texture2D _valueMap;
    [SerializeField]
    private Vector2 _valueTextureScale = Vector2.one;
    [SerializeField]
    private Vector2 _valueScrollSpeed;
    [Space]
    [SerializeField, Range(0f, .01f)]
    private float _blurMax;
    [SerializeField, Range(0f, 1f)]
    private float _blurMaskValue;
    [SerializeField, Range(0f, 1f)]
    private float _transparencyMaskValue;
    [Header("Debug")]
    [SerializeField, Range(0f, 1f)]
    private float _debugShowValues;

    private Material _material;

    void Init()
    {
        _material.SetTexture("_MaskTex", _mask);
        _material.SetTexture("_ValueTex", _valueMap); 
        _material.SetFloat("_BlurMax", _blurMax);
        _material.SetVector("_ValueTextureScale", _valueTextureScale);
        _material.SetVector("_ValueScrollSpeed", _valueScrollSpeed);
        _material.SetFloat("_BlurAffectedMaskValue", _blurMaskValue);
        _material.SetFloat("_TransparencyAffectedMaskValue", _transparencyMaskValue);
        _material.SetFloat("_debugShowValues", _debugShowValues);
    }

    void Awake()
    {
        // Reading .material gives this renderer its own material instance, so these writes do not
        // change other sprites that share the asset.
        _material = GetComponent<SpriteRenderer>().material;
        Init();
    }

    void Update()
    {
        // Values are sent again every frame, so edits to the fields during play show at once.
        Init();
    }
}
