using UnityEngine;

/// <summary>
/// Marks a string field that holds the key of a global save flag, so the inspector offers the
/// known flag keys.
/// </summary>
public class GlobalFlagAttribute : PropertyAttribute
{
}
