using UnityEngine;

/// <summary>
/// Spawns a unit's blood effect where the unit stands when it is hit. Units in the darker scene
/// shadings use their own prefab, if one is set.
/// </summary>
public class UnitBloodSpawner : MonoBehaviour
{
    [SerializeField] private Transform _bloodPrefab;
    [SerializeField] private Transform _bloodPrefabShaded;

    /// <summary>
    /// flipped mirrors the effect for a hit from an attacker facing left; useShadedPrefab picks
    /// the shaded prefab when there is one. Nothing spawns without a prefab.
    /// </summary>
    public void SpawnBlood(bool flipped, bool useShadedPrefab)
    {
        Transform prefab = useShadedPrefab && _bloodPrefabShaded != null ? _bloodPrefabShaded : _bloodPrefab;
        if (prefab == null)
        {
            return;
        }

        Transform blood = Instantiate(prefab, transform.position, Quaternion.identity);
        if (flipped)
        {
            Vector3 scale = blood.localScale;
            scale.x *= -1f;
            blood.localScale = scale;
        }
    }
}
