// Stand-in for the 2D light-rays effect's base class LightRays2DAbstract: sets up the rays material through its subclass; nothing is drawn.
using UnityEngine;

public abstract class LightRays2DAbstract : MonoBehaviour
{
    private Material _material;

    /// <summary>
    /// Looks up the components the subclass draws with.
    /// </summary>
    protected abstract void GetReferences();

    /// <summary>
    /// The material the rays are drawn with (the subclass's own copy).
    /// </summary>
    protected abstract Material GetMaterial();

    /// <summary>
    /// Hands the material to the component that renders it.
    /// </summary>
    protected abstract void ApplyMaterial(Material material);

    protected virtual void OnEnable()
    {
        Setup();
    }

    /// <summary>
    /// Sets the material up again if it was lost.
    /// </summary>
    protected virtual void Update()
    {
        if (_material == null)
        {
            Setup();
        }
    }

    private void Setup()
    {
        GetReferences();
        _material = GetMaterial();
        ApplyMaterial(_material);
    }
}
