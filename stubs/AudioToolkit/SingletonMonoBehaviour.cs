// Stand-in for the ClockStone Audio Toolkit's SingletonMonoBehaviour<T>: the one component of type T in the loaded scenes.
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    /// <summary>
    /// The component that registered itself in Awake, or else the first one found in the loaded
    /// scenes; null when there is none.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    public static bool DoesInstanceExist()
    {
        return Instance != null;
    }

    protected virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
