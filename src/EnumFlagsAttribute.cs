using UnityEngine;

/// <summary>
/// Marks an enum field whose values are flags, so the inspector lets several be picked at once.
/// It has no effect at run time.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}
