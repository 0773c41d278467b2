using UnityEngine;

/// <summary>
/// Floating text prefab component for dropped gold; the asset database holds its prefab. No code
/// drives it: the prefab's own animation shows it.
/// </summary>
public class GoldDropText : MonoBehaviour
{
}
