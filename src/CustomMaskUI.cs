using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws with a copy of its material whose stencil test passes only where the stencil differs.
/// </summary>
public class CustomMaskUI : Image
{
    public override Material materialForRendering
    {
        get
        {
            // A new material is built on every read of this property, so the base material is left
            // unchanged.
            Material decoratedMaterial = new Material(base.materialForRendering);
            decoratedMaterial.SetFloat("_StencilComp", (float)UnityEngine.Rendering.CompareFunction.NotEqual);
            return decoratedMaterial;
        }
    }
}
