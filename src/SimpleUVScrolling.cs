/*
 * Scrolls a vector shader property on this object's SpriteRenderer through a
 * MaterialPropertyBlock, so the shared material itself is not modified.
 */
using UnityEngine;

public class SimpleUVScrolling : MonoBehaviour
{
    [SerializeField] private Vector2 _speed = new Vector2(0, 0);
    [SerializeField] private string _propertyID = "_AddUv";

    private int _tilingPropertyID = 0;
    private Vector4 _uv = Vector4.zero;
    private MaterialPropertyBlock _propertyBlock = default;
    private SpriteRenderer _renderer = null;
    void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
        // The name is resolved once, so changing _propertyID after Awake has no effect.
        _tilingPropertyID = Shader.PropertyToID(_propertyID);
        _propertyBlock = new MaterialPropertyBlock();   
    }

    private void LateUpdate()
    {
        if(_renderer.enabled)
        {
            _renderer.GetPropertyBlock(_propertyBlock);
    
            _uv = _propertyBlock.GetVector(_tilingPropertyID);
            // The modulo keeps the offset small: 0.95 + 0.1 = 1.05 wraps to 0.05. A negative speed
            // gives values between -1 and 0.
            _uv.x = (_uv.x + _speed.x * Time.deltaTime) % 1f;
            _uv.y = (_uv.y + _speed.y* Time.deltaTime) % 1f;
    
            _propertyBlock.SetVector(_tilingPropertyID, _uv);
            _renderer.SetPropertyBlock(_propertyBlock);
        }
    }
}
