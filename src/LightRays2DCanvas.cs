/*
 * Supplies the base light ray effect with a UI Image: it finds the Image, hands the base a copy of
 * its material and assigns the material the base passes back.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class LightRays2DCanvas : LightRays2DAbstract
{
    private Image img;

    protected override void GetReferences()
    {
        img = GetComponent<Image>();
    }

    protected override Material GetMaterial()
    {
        // Instantiating makes a copy, so changes stay off the material the Image started with.
        return Instantiate(img.material);
    }

    protected override void ApplyMaterial(Material material)
    {
        img.material = material;
    }

    protected override void Update()
    {
        base.Update();
    }
}
