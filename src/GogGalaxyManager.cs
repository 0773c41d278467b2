using Galaxy.Api;
using UnityEngine;

/// <summary>
/// Holds the GOG Galaxy service for the whole session. On Awake it asks the SDK for its user
/// service; the SDK answers only once it has been initialised, and otherwise throws
/// GalaxyInstance.Error, which leaves the manager not initialised and never signed in.
/// </summary>
[DisallowMultipleComponent]
public class GogGalaxyManager : MonoBehaviour
{
    private static GogGalaxyManager _instance;

    private bool _initialized;

    public static GogGalaxyManager Instance
    {
        get { return _instance; }
    }

    public static bool IsInitialized()
    {
        return _instance != null && _instance._initialized;
    }

    /// <summary>
    /// Asked of the SDK each time; false when it is not initialised or the call fails.
    /// </summary>
    public bool IsSignedIn
    {
        get
        {
            if (!_initialized)
            {
                return false;
            }

            try
            {
                return GalaxyInstance.User().SignedIn();
            }
            catch (GalaxyInstance.Error e)
            {
                Debug.LogWarning("GogGalaxyManager::IsSignedIn - could not read the sign-in state: " + e.Message);
                return false;
            }
        }
    }

    private void Awake()
    {
        // One manager for the session; a second one, from a scene loaded later, removes itself.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);

        try
        {
            GalaxyInstance.User();
            _initialized = true;
        }
        catch (GalaxyInstance.Error e)
        {
            _initialized = false;
            Debug.LogWarning("GogGalaxyManager::Awake() - GOG Galaxy is not available: " + e.Message);
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
