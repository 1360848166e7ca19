using System;
using System.Collections.Generic;
using Obvious.Soap;
using UFS3;
using UnityEngine;

/// <summary>
/// The inventory's fishing-set slots: which of the profile's two sets is edited, its slots filled
/// from that set, and each item moved between the inventory and the set when a slot is filled or
/// emptied; the profile is saved after each move.
/// </summary>
public class UI_FishingSlotsController : MonoBehaviour
{
    /// <summary>Index of the edited set in PlayerProfile.FishingSets (0 or 1).</summary>
    public static int CurrentInventorySlotNumber { get; private set; }

    public static event Action OnInventorySlotNumberChange;

    public PlayerProfile PlayerProfile;
    public BoolVariable IsAssignModeEnabled;
    public ItemTypeVariable SelectedItemTypeToAssign;
    public ScriptableEventItemData OnAssignItem;
    public ScriptableEventItemData OnItemAssignDirect;
    public ScriptableEventItemData OnRemoveItem;

    [SerializeField] private List<UI_SlotItemAssignButton> _Slots;

    private FishingSetData CurrentSet =>
        CurrentInventorySlotNumber < PlayerProfile.FishingSets.Count ? PlayerProfile.FishingSets[CurrentInventorySlotNumber] : null;

    private void OnEnable()
    {
        OnAssignItem.OnRaised += TakeFromInventory;
        OnItemAssignDirect.OnRaised += PutDirect;
        OnRemoveItem.OnRaised += ReturnToInventory;
        PlayerProfile.OnLoadData += Fill;
        PlayerProfile.OnProfileCreated += Fill;
        Fill();
    }

    private void OnDisable()
    {
        OnAssignItem.OnRaised -= TakeFromInventory;
        OnItemAssignDirect.OnRaised -= PutDirect;
        OnRemoveItem.OnRaised -= ReturnToInventory;
        PlayerProfile.OnLoadData -= Fill;
        PlayerProfile.OnProfileCreated -= Fill;
    }

    /// <summary>Chooses the set to edit (the set buttons call it with 0 or 1); ends assign mode.</summary>
    public void SelectSet(int number)
    {
        if (number == CurrentInventorySlotNumber) return;
        IsAssignModeEnabled.Value = false;
        CurrentInventorySlotNumber = number;
        Fill();
        OnInventorySlotNumberChange?.Invoke();
    }

    private void Fill()
    {
        FishingSetData set = CurrentSet;
        foreach (UI_SlotItemAssignButton slot in _Slots)
            slot.SetData(set ? Part(set, slot.Type) : null);
    }

    /// <summary>
    /// Equip direct: the item takes its part of the set (a part already there goes back to the
    /// inventory) and becomes the type being assigned, so the assign event that follows lands in
    /// its slot.
    /// </summary>
    private void PutDirect(BaseItemData item)
    {
        FishingSetData set = CurrentSet;
        if (!set) return;
        BaseItemData old = Part(set, item.ItemType);
        if (old) PlayerProfile.Inventory.Add(old);
        SetPart(set, item.ItemType, item);
        if (item.ItemType == ItemType.Bobber) set.SetType = FishingMethodType.Float;
        if (item.ItemType == ItemType.Lure) set.SetType = FishingMethodType.Spinning;
        SelectedItemTypeToAssign.Value = item.ItemType;
    }

    /// <summary>An item now standing in the edited set leaves the inventory.</summary>
    private void TakeFromInventory(BaseItemData item)
    {
        FishingSetData set = CurrentSet;
        if (!set || Part(set, item.ItemType) != item) return;
        PlayerProfile.Inventory.Remove(item);
        PlayerProfile.SaveData();
    }

    /// <summary>
    /// An emptied slot's item goes back to the inventory and its part of the set is cleared; losing
    /// the lure or bobber makes the set follow the one left, or NotComplete. Items that are not in
    /// the set (a sold one) are ignored.
    /// </summary>
    private void ReturnToInventory(BaseItemData item)
    {
        FishingSetData set = CurrentSet;
        if (!set || Part(set, item.ItemType) != item) return;
        SetPart(set, item.ItemType, null);
        if (item.ItemType == ItemType.Lure || item.ItemType == ItemType.Bobber)
            set.SetType = set.Lure ? FishingMethodType.Spinning : set.Bobber ? FishingMethodType.Float : FishingMethodType.NotComplete;
        PlayerProfile.Inventory.Add(item);
        PlayerProfile.SaveData();
    }

    private static BaseItemData Part(FishingSetData set, ItemType type) => type switch
    {
        ItemType.Rod => set.Rod,
        ItemType.Reel => set.Reel,
        ItemType.Line => set.Line,
        ItemType.Bobber => set.Bobber,
        ItemType.Hook => set.Hook,
        ItemType.Lure => set.Lure,
        ItemType.Bait => set.Bait,
        _ => set.Weight,
    };

    private static void SetPart(FishingSetData set, ItemType type, BaseItemData item)
    {
        switch (type)
        {
            case ItemType.Rod: set.Rod = (RodData)item; break;
            case ItemType.Reel: set.Reel = (ReelData)item; break;
            case ItemType.Line: set.Line = (LineData)item; break;
            case ItemType.Bobber: set.Bobber = (BobberData)item; break;
            case ItemType.Hook: set.Hook = (HookData)item; break;
            case ItemType.Lure: set.Lure = (LureData)item; break;
            case ItemType.Bait: set.Bait = (BaitData)item; break;
            default: set.Weight = (WeightData)item; break;
        }
    }
}
