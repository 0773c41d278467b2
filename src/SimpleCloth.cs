/*
 * Feeds the sprite's shader its per-renderer parameters. Awake caches the shader property IDs,
 * creates one MaterialPropertyBlock and pushes speed, frequency, vertical power, curve factor,
 * start time and the sprite's normalized atlas rectangle. The values are applied once, so
 * inspector changes made at runtime do not reach the renderer unless ApplySettings runs again.
 */
using UnityEngine;

public class SimpleCloth : MonoBehaviour
{
    [SerializeField] float _speed = 1;
    [SerializeField] float _frequency = 4;
    [SerializeField] float _powerCurveFactor = 1;  //what is the power of the curve
    [SerializeField] Vector2 _powerVertical;
    /// <summary>
    /// The slider range is roughly 0 to 2π.
    /// </summary>
    [SerializeField, Range(0, 6.2831f)] float _timeStart;
    SpriteRenderer _renderer;

    int _propertyIDSpeed;
    int _propertyIDFrequency;
    int _propertyIDPowerVertical;
    int _propertyIDPowerCurveFactor;
    int _propertyIDTimeStart;
    int _propertyIDRect;
    /// <summary>
    /// One block is made in Awake and reused on each apply.
    /// </summary>
    MaterialPropertyBlock _propertyBlock;

    void ApplySettings()
    {
        // Reading the renderer's current block first keeps values that other components set on it.
        _renderer.GetPropertyBlock(_propertyBlock);

        _propertyBlock.SetFloat(_propertyIDSpeed, _speed);
        _propertyBlock.SetFloat(_propertyIDFrequency, _frequency);
        _propertyBlock.SetVector(_propertyIDPowerVertical, _powerVertical);
        _propertyBlock.SetFloat(_propertyIDPowerCurveFactor, _powerCurveFactor);
        _propertyBlock.SetFloat(_propertyIDTimeStart, _timeStart);
        var sprite = _renderer.sprite;
        // Normalizes the atlas rect; e.g. a 32x32 sprite at (0, 64) in a 128x128 atlas gives (0,
        // 0.5, 0.25, 0.75).
        _propertyBlock.SetVector(_propertyIDRect, new Vector4(sprite.textureRect.min.x / sprite.texture.width,
                                       sprite.textureRect.min.y / sprite.texture.height,
                                       sprite.textureRect.max.x / sprite.texture.width,
                                       sprite.textureRect.max.y / sprite.texture.height));

        _renderer.SetPropertyBlock(_propertyBlock);
    }

    void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
        // IDs are looked up once so ApplySettings sets values without string lookups.
        _propertyIDSpeed = Shader.PropertyToID("_Speed");
        _propertyIDFrequency = Shader.PropertyToID("_Frequency");
        _propertyIDPowerVertical = Shader.PropertyToID("_PowerVertical");
        _propertyIDPowerCurveFactor = Shader.PropertyToID("_PowerCurveFactor");
        _propertyIDTimeStart = Shader.PropertyToID("_TimeStart");
        _propertyIDRect = Shader.PropertyToID("_Rect");
        _propertyBlock = new MaterialPropertyBlock();
        ApplySettings();
    }
}
