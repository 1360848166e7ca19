/*
 * Holds the fishing set given at initialisation. When used, it logs a message and raises the equip
 * event with that set.
 */
using UnityEngine;
using Obvious.Soap;

public class UI_FishingSetButton : MonoBehaviour, IInitializable<FishingSetData>
{
    [SerializeField] ScriptableEventFishingSetData onFishingSetEquip;
    FishingSetData fishingSet;
    public FishingSetData FishingSet { get { return fishingSet; } set { fishingSet = value; } }

    public void Initialize(FishingSetData fishingSet)
    {
        FishingSet = fishingSet;
    }

    public void Use()
    {
        Debug.Log("Use fishing set buttons");
        onFishingSetEquip.Raise(fishingSet);
    }
}
