/*
 * Holds one static instance per type argument, set only through RegisterSingleton. Reading
 * Instance before registration logs a warning and returns null, and ResetInstance clears the
 * stored instance.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : class
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                Debug.LogWarning("Singleton error! make sure you have a " + typeof(T).FullName + " in your scene");
            }

            return _instance;
        }
    }

    public void RegisterSingleton(T instance)
    {
        _instance = instance;
    }

    public static void ResetInstance()
    {
        _instance = null;
    }
}
