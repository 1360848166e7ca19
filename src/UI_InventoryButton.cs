/*
 * One inventory item button. It shows the item's name, icon, price and durability, and enables the
 * equip-direct control only when the current fishing slot already holds the part that comes before
 * this item. In assign mode, clicking writes the item into the current slot's fishing set for the
 * selected item type; outside it, the item is handed on through events. The current slot number is
 * read from UI_FishingSlotsController, and a slot-number change refreshes every enabled button.
 */
using System;
using Michsky.UI.Heat;
using Obvious.Soap;
using UFS3;
using UnityEngine;
using UnityEngine.Events;
using Button = UnityEngine.UI.Button;

public class UI_InventoryButton : MonoBehaviour
{
    public BaseItemData ItemData;
    public ScriptableListFishingSetData FishingSetsList;
    public BoolVariable IsAssignModeEnabled;
    public ItemTypeVariable SelectedItemTypeToAssign;
    public ScriptableEventItemData OnAssignItem;
    public ScriptableEventItemData OnSellItemFromInventory;
    public ScriptableEventItemData OnRemoveItem;
    public ScriptableEventNoParam OnSell;
    public BoolVariable isPlayerEquiped;
    public ScriptableEventNoParam onPlayerEquipedNotifyCanAssignItem;
    public ScriptableEventItemData OnItemAssignDirect;
    public ScriptableEventGameObject OnUIItemPointerEnter;
    public ScriptableEventGameObject OnUIItemPointerExit;

    private ShopButtonManager _ShopButtonManager;

    [SerializeField] private ProgressBar _DurabilityBar;
    [SerializeField] private TMPro.TextMeshProUGUI descriptionLabels;
    [SerializeField] private TMPro.TextMeshProUGUI descriptionValues;
    [SerializeField] private ItemButtonParameters _ItemButtonParameters;
    [SerializeField] private ButtonManager _EquipDirect;

    private void Start()
    {
        Refresh();
    }

    private void OnEnable()
    {
        RefreshState(IsAssignModeEnabled.Value);
        IsAssignModeEnabled.OnValueChanged += RefreshState;
        // A slot change can change which parts are already in place, so the equip-direct state is
        // recomputed.
        UI_FishingSlotsController.OnInventorySlotNumberChange += Refresh;
    }

    private void OnDisable()
    {
        IsAssignModeEnabled.OnValueChanged -= RefreshState;
        UI_FishingSlotsController.OnInventorySlotNumberChange -= Refresh;
    }

    /// <summary>
    /// Sets the item first because both RefreshState and Refresh return early while ItemData is
    /// null.
    /// </summary>
    public void Initialize(BaseItemData itemData, ItemType itemType)
    {
        ItemData = itemData;
        RefreshState(IsAssignModeEnabled.Value);
        Refresh();
    }

    public void TryAssign()
    {
        var itemType = ((IItemType) ItemData).ItemType;
        var itemSlot = UI_FishingSlotsController.CurrentInventorySlotNumber;
        // Acts only in assign mode and only for the item type being assigned; otherwise the click
        // is ignored.
        if (IsAssignModeEnabled.Value && SelectedItemTypeToAssign.Value == itemType)
        {
            switch (itemType)
            {
                case ItemType.Rod:
                    FishingSetsList[itemSlot].Rod = (RodData) ItemData;
                    break;

                case ItemType.Reel:
                    FishingSetsList[itemSlot].Reel = (ReelData) ItemData;
                    break;

                case ItemType.Line:
                    FishingSetsList[itemSlot].Line = (LineData) ItemData;
                    break;

                case ItemType.Bobber:
                    FishingSetsList[itemSlot].Bobber = (BobberData) ItemData;
                    // A bobber makes the set a float set and a lure makes it a spinning set, so
                    // whichever of the two was assigned last decides the method.
                    FishingSetsList[itemSlot].SetType = FishingMethodType.Float;
                    break;

                case ItemType.Hook:
                    FishingSetsList[itemSlot].Hook = (HookData) ItemData;
                    break;

                case ItemType.Lure:
                    FishingSetsList[itemSlot].Lure = (LureData) ItemData;
                    FishingSetsList[itemSlot].SetType = FishingMethodType.Spinning;
                    break;

                case ItemType.Bait:
                    FishingSetsList[itemSlot].Bait = (BaitData) ItemData;
                    break;

                default:
                    // The default case throws before any field of the set is written.
                    throw new ArgumentOutOfRangeException();
            }
            
            OnAssignItem.Raise(ItemData);
            // Turning assign mode off fires RefreshState on every subscribed button, which puts
            // their prices back.
            IsAssignModeEnabled.Value = false;
        }
    }

    public void TryAssignDirect()
    {
        // Direct assignment works only outside assign mode; with the player equipped it raises a
        // notice instead and stops. It writes no slot data itself, and raises the direct event
        // before the general assign event.
        if (!IsAssignModeEnabled.Value)
        {
            if (isPlayerEquiped.Value)
            {
                onPlayerEquipedNotifyCanAssignItem.Raise();
                return;
            }

            OnItemAssignDirect.Raise(ItemData);
            OnAssignItem.Raise(ItemData);
        }
    }

    /// <summary>
    /// Only items of the type being assigned swap between hidden and shown price; other items keep
    /// their state. Does nothing until ItemData is assigned; Initialize runs it again.
    /// </summary>
    private void RefreshState(bool value)
    {
        if (ItemData == null || ((IItemType) ItemData).ItemType != SelectedItemTypeToAssign.Value) return;

        // Cached lazily because OnEnable can call this before Refresh has fetched the component.
        if (_ShopButtonManager == null)
        {
            _ShopButtonManager = GetComponent<ShopButtonManager>();
        }

        _ShopButtonManager.SetState(value
            ? ShopButtonManager.State.HiddenPrice
            : ShopButtonManager.State.ShowPrice);
    }

    private void DurabilityBarRefresh()
    {
        _DurabilityBar.gameObject.gameObject.SetActive(ItemData != null);
        // Clamped to 0.05–1 so the bar never reads empty: durability 0 shows 0.05, and 0.6 stays
        // 0.6.
        _DurabilityBar.SetValue(Mathf.Clamp(ItemData == null ? 0 : ItemData.Durabilty, 0.05f, 1f));

        if (ItemData != null)
        {
            // The color is looked up from the raw, unclamped durability and applied to both the
            // bar and its child named Frame.
            _DurabilityBar.barImage.color = _ItemButtonParameters.GetColor(ItemData.Durabilty);
            _DurabilityBar.transform.Find("Frame").GetComponent<UnityEngine.UI.Image>().color =
                _ItemButtonParameters.GetColor(ItemData.Durabilty);
        }
    }

    private void EquipDirectRefresh()
    {
        var itemType = ((IItemType) ItemData).ItemType;
        var itemSlot = UI_FishingSlotsController.CurrentInventorySlotNumber;
        // Each part needs the one before it in the current slot: rod always, reel after rod, line
        // after reel, bobber or lure after line, hook after bobber, and bait after hook.
        switch (itemType)
        {
            case ItemType.Rod:
                _EquipDirect.Interactable(true);
                break;
            case ItemType.Reel:
                _EquipDirect.Interactable(FishingSetsList[itemSlot].Rod != null);
                break;
            case ItemType.Line:
                _EquipDirect.Interactable(FishingSetsList[itemSlot].Reel != null);
                break;
            case ItemType.Bobber:
                _EquipDirect.Interactable(FishingSetsList[itemSlot].Line != null);
                break;
            case ItemType.Hook:
                _EquipDirect.Interactable(FishingSetsList[itemSlot].Bobber != null);
                break;
            case ItemType.Lure:
                _EquipDirect.Interactable(FishingSetsList[itemSlot].Line != null);
                break;
            case ItemType.Bait:
                _EquipDirect.Interactable(FishingSetsList[itemSlot].Hook != null);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void Refresh()
    {
        if (ItemData == null)
            return;
        _ShopButtonManager = GetComponent<ShopButtonManager>();
        var clearItemName = ItemData.name;
        // Unity names instantiated copies with a "(Clone)" suffix; removing it turns "Bait(Clone)"
        // into "Bait".
        clearItemName = clearItemName.Replace("(Clone)", "");
        _ShopButtonManager.SetText(clearItemName);
        _ShopButtonManager.SetIcon(ItemData.Icon);
        _ShopButtonManager.SetPrice(ItemData.Price.ToString());
        DurabilityBarRefresh();
        EquipDirectRefresh();
    }

    public void SellItem()
    {
        // Three events in order: the sale with the item, its removal, then a sale notice with no
        // parameter.
        OnSellItemFromInventory.Raise(ItemData);
        OnRemoveItem.Raise(ItemData);
        OnSell.Raise();
        _ShopButtonManager.OnPointerEnter(null);
    }
    public void PointerEnterHandler() //pointer
    {
        // Passes this button's object so listeners can tell which item the pointer is over.
        OnUIItemPointerEnter.Raise(gameObject);
    }
    public void PointerExitHandler() //pointer
    {
        OnUIItemPointerExit.Raise(gameObject);
    }
    
}
