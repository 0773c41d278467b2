/*
 * Declares a UnityEvent carrying a color, one carrying three floats, a MonoBehaviour with empty
 * Start and Update, and an enum of color channel names.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color> { }

public class HSVChangedEvent : UnityEvent<float, float, float> { }

public class TestCompression : MonoBehaviour
{
    void Start () {
	
	}
	
	void Update () {
	
	}
}

public enum ColorValues
{
    R,
    G,
    B,
    A,
    H,
    S,
    V
}
