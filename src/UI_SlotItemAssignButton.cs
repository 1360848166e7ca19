/*
 * Equipment slot for one item type that either starts an assignment or removes its item. Pressing
 * an empty slot turns on assignment mode and announces its type; when an item is later applied
 * through OnItemAssignApply, every slot hears it and only the one whose type matches both the
 * selected type and the item's type takes it. Pressing a filled slot raises OnRemoveItem and
 * empties it; nothing changes while the player is equipped.
 */
using System.Collections.Generic;
using UFS3;
using UnityEngine;
using Michsky.UI.Heat;
using Obvious.Soap;

public class UI_SlotItemAssignButton : MonoBehaviour
{
    public ItemType Type;
    public BaseItemData ItemData;
    public BoolVariable IsAssigmentModeEnabled;
    public ItemTypeVariable SelectedItemTypeToAssign;
    public BoolVariable isPlayerEquiped;
    public ScriptableEventNoParam onPlayerEquipedNotifyCanAssignItem;

    [SerializeField]
    private List<Sprite> _Icons;

    [SerializeField]
    private ShopButtonManager _ShopButtonManager;

    [SerializeField]
    private GameObject _AssignButton;

    [SerializeField]
    private GameObject _RemoveButton;

    [SerializeField]
    private GameObject _CancelButton;

    [SerializeField]
    private ProgressBar _DurabilityBar;

    [SerializeField]
    private ItemButtonParameters _ItemButtonParameters;

    /// <summary>
    /// Static, so shared by all slots: set once any slot starts assigning, and cleared when
    /// assignment mode turns off or a press cancels it.
    /// </summary>
    private static bool _IsAssign = false;

    public ScriptableEventItemType OnAssignItem;
    public ScriptableEventItemData OnItemAssignApply;
    public ScriptableEventItemData OnRemoveItem;

    public ScriptableEventGameObject OnUIItemPointerEnter;
    public ScriptableEventGameObject OnUIItemPointerExit;

    private void Awake()
    {
        _ShopButtonManager = GetComponent<ShopButtonManager>();
    }

    private void Start()
    {
        // Applies the item set in the inspector, if any, so the icon, text and bar match it at
        // start.
        SetData(ItemData);
        ButtonCheck();
    }

    private void OnEnable()
    {
        OnItemAssignApply.OnRaised += OnItemAssignApplyOnOnRaised;
        IsAssigmentModeEnabled.OnValueChanged += IsAssigmentModeEnabledOnOnValueChanged;
    }

    private void IsAssigmentModeEnabledOnOnValueChanged(bool value)
    {
        if (value == false)
        {
            _IsAssign = false;
            ButtonCheck();
        }
    }

    void ButtonCheck()
    {
        // During assignment mode every empty slot shows Cancel instead of Assign; a filled slot
        // shows only Remove.
        _AssignButton.SetActive(!IsAssigmentModeEnabled.Value && ItemData == null && !_IsAssign);
        _RemoveButton.SetActive(ItemData != null);
        _CancelButton.SetActive(IsAssigmentModeEnabled.Value && ItemData == null);
    }

    void DurabilityBarUpdate()
    {
        _DurabilityBar.gameObject.gameObject.SetActive(ItemData!=null);
        // The bar value is clamped to 0.05–1, so a worn item still shows a sliver; an empty slot
        // passes 0, which also becomes 0.05 while the bar is hidden.
        _DurabilityBar.SetValue(Mathf.Clamp(ItemData is null?0:ItemData.Durabilty, .05f, 1f));
        
        if (ItemData != null)
        {
            _DurabilityBar.barImage.color = _ItemButtonParameters.GetColor(ItemData.Durabilty);
            // The bar's child named Frame takes the same durability color.
            _DurabilityBar.transform.Find("Frame").GetComponent<UnityEngine.UI.Image>().color = _ItemButtonParameters.GetColor(ItemData.Durabilty);
        }
    }
    
    private void OnDisable()
    {
        OnItemAssignApply.OnRaised -= OnItemAssignApplyOnOnRaised;
        IsAssigmentModeEnabled.OnValueChanged -= IsAssigmentModeEnabledOnOnValueChanged;
    }
    
    private void OnItemAssignApplyOnOnRaised(BaseItemData item)
    {
        var type = item.ItemType;

        if (SelectedItemTypeToAssign.Value == Type && type == Type)
        {
            SetData(item);
        }

        ButtonCheck();
    }

    public void SetData(BaseItemData itemData)
    {
        ItemData = itemData;

        // _Icons is indexed by the enum value, so it needs one sprite per ItemType in declaration
        // order.
        var typeIcon = _Icons[(int)Type];

        _ShopButtonManager.SetIcon(itemData is null ? typeIcon : itemData.Icon);
        _ShopButtonManager.SetText(itemData is null ? Type.ToString() : ItemData.name.Replace("(Clone)", "").Trim());

        DurabilityBarUpdate();
        ButtonCheck();
    }

    public void AssignItem()
    {
        if (isPlayerEquiped.Value)
        {
            onPlayerEquipedNotifyCanAssignItem.Raise();
            return;
        }

        // While assigning, a press on an empty slot (its Cancel button) cancels it; a filled slot
        // still removes its item below.
        if (_IsAssign && ItemData == null)
        {
            IsAssigmentModeEnabled.Value = false;
            _IsAssign = false;
        }
        else if (ItemData == null)
        {
            _IsAssign = true;
            IsAssigmentModeEnabled.Value = true;
            SelectedItemTypeToAssign.Value = Type;
            OnAssignItem.Raise(Type);
        }
        else
        {
            OnRemoveItem.Raise(ItemData);
            SetData(null);
            // Removing an item also ends any assignment in progress.
            IsAssigmentModeEnabled.Value = false;
        }

        ButtonCheck();
    }

    public void PointerEnterHandler()
		{
        OnUIItemPointerEnter.Raise(gameObject);
		}

    public void PointerExitHandler()
		{
        OnUIItemPointerExit.Raise(gameObject);
		}
	}
