using TMPro;
using UnityEngine;

/// <summary>
/// Floating number shown over a unit that took damage or healing. Init places it above the target,
/// sets the number, colour and size, and it rises until its lifetime ends.
/// </summary>
public class DamageText : MonoBehaviour
{
    [SerializeField] private TMP_Text _text;
    [SerializeField] private float _lifetime = 1f;
    [SerializeField] private float _riseSpeed = 1f;

    /// <summary>
    /// A fontSize of -1 or less keeps the prefab's own size.
    /// </summary>
    public void Init(int damage, Vector2 offset, Color color, Transform target, int fontSize = -1)
    {
        if (target != null)
        {
            transform.position = target.position + (Vector3)offset;
        }

        if (_text != null)
        {
            _text.text = damage.ToString();
            _text.color = color;
            if (fontSize > 0)
            {
                _text.fontSize = fontSize;
            }
        }

        Destroy(gameObject, _lifetime);
    }

    private void Update()
    {
        transform.position += Vector3.up * (_riseSpeed * Time.deltaTime);
    }
}
