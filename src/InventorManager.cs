using UnityEngine;

/// <summary>
/// Builds the equipped fishing set: the rig object from the "FishingSet" prefab, under the rod root.
/// </summary>
public static class InventorManager
{
    public static FishingSetController CreateFishingSet(Transform parent)
    {
        return Object.Instantiate(Resources.Load<FishingSetController>("FishingSet"), parent);
    }
}
