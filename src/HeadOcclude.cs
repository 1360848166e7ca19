/*
 * Hides the character's head in first-person view. Awake stores the renderer's shared materials,
 * applies the current camera view, then follows its changes; FPP disables the head objects and
 * swaps in the slotsChange array, and any other view restores both.
 */
using System;
using System.Collections.Generic;
using Obi;
using UnityEngine;

public class HeadOcclude : MonoBehaviour
{
    public CameraViewTypeVariable cameraViewType;
    public List<GameObject> headObjects;
    public Material headTransparentMaterial;
    public SkinnedMeshRenderer headRenderer;
    public Material[] slotsChange;


    private Material[] _defaultMaterials;
    private bool _isOccluded;

    private void Awake()
    {
        // Captured before any swap, so this is the array restored when leaving first person.
        _defaultMaterials = headRenderer.sharedMaterials;
        CameraViewTypeOnOnValueChanged(cameraViewType.Value);
        cameraViewType.OnValueChanged += CameraViewTypeOnOnValueChanged;
    }

    private void OnDestroy()
    {
        cameraViewType.OnValueChanged -= CameraViewTypeOnOnValueChanged;
    }

    private void CameraViewTypeOnOnValueChanged(CameraViewType viewType)
    {
        ToggleOcclude(viewType==CameraViewType.FPP);
    }

    void ToggleOcclude(bool value)
    {
        _isOccluded = value;
        headObjects.ForEach(x => x.SetActive(!_isOccluded));

        // The whole material array is replaced, so slotsChange supplies every slot while occluded.
        headRenderer.materials = _isOccluded ? slotsChange : _defaultMaterials;
    }

    [Serializable]
    public class MaterialSlot
    {
        public int slot;
        public Material material;

        public MaterialSlot(int slot, Material material)
        {
            this.slot = slot;
            this.material = material;
        }
    }
}
