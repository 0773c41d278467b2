using UnityEngine;

/// <summary>
/// An axis-aligned box in the 2D world plane, kept as its center and size; min and max are its
/// corners, and setting one corner keeps the other.
/// </summary>
[System.Serializable]
public struct SceneBoundsBox
{
    public Vector2 center;
    public Vector2 size;

    public Vector2 min
    {
        get { return center - size * 0.5f; }
        set { SetMinMax(value, max); }
    }

    public Vector2 max
    {
        get { return center + size * 0.5f; }
        set { SetMinMax(min, value); }
    }

    /// <summary>
    /// Points on the edge count as inside.
    /// </summary>
    public bool Contains(Vector2 point)
    {
        Vector2 boxMin = min;
        Vector2 boxMax = max;
        return point.x >= boxMin.x && point.x <= boxMax.x && point.y >= boxMin.y && point.y <= boxMax.y;
    }

    public void DrawGizmos(Color color)
    {
        Gizmos.color = color;
        Gizmos.DrawWireCube(center, size);
    }

    private void SetMinMax(Vector2 newMin, Vector2 newMax)
    {
        size = newMax - newMin;
        center = newMin + size * 0.5f;
    }
}
