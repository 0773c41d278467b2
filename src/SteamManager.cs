/*
 * Initialized returns false in every case, and the class holds no state.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	public static bool Initialized { get { return false; } }
}
