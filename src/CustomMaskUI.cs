using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws with a copy of its material whose stencil test passes only where the stencil differs.
/// </summary>
public class CustomMaskUI : Image
{
    private Material decoratedMaterial;
    private Material decoratedFrom;

    public override Material materialForRendering
    {
        get
        {
            // The copy is made again only when the base material changes, and the old copy is
            // destroyed, so the base material is left unchanged and copies do not pile up.
            Material baseMaterial = base.materialForRendering;
            if (decoratedMaterial == null || decoratedFrom != baseMaterial)
            {
                Destroy(decoratedMaterial);
                decoratedFrom = baseMaterial;
                decoratedMaterial = new Material(baseMaterial);
                decoratedMaterial.SetFloat("_StencilComp", (float)UnityEngine.Rendering.CompareFunction.NotEqual);
            }
            return decoratedMaterial;
        }
    }
}
