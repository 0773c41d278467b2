/*
 * Registers itself as the singleton instance on Awake, clears it on destroy, and exposes a
 * serialized array of transforms.
 */
using UnityEngine;

public class TEMP_PlayerTeleporter : Singleton<TEMP_PlayerTeleporter>
{
    [SerializeField] private Transform[] _interestPoints;

    public Transform[] InterestPoints => _interestPoints;

    private void Awake()
    {
        RegisterSingleton(this);
    }
    
    private void OnDestroy()
    {
        ResetInstance();
    }
}
