/// <summary>
/// Empty MonoBehaviour with no fields or methods of its own.
/// </summary>
public class DEBUG_InfiniteMana : UnityEngine.MonoBehaviour
{
}
