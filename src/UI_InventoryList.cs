/*
 * Lists the inventory items of one ItemType as pooled buttons. When there are none, it falls back
 * to a button that opens the matching shop tab. Refresh builds a new _ButtonInstances from
 * InventoryList and Clear returns those buttons to the pool, so each rebuild calls Clear first. A
 * change in item count or a raised OnRemoveAssignItem triggers a full rebuild, and OnDisable
 * empties the list.
 */
using Michsky.UI.Heat;
using System.Collections.Generic;
using UFS3;
using UnityEngine;
using Lean.Pool;

public class UI_InventoryList : MonoBehaviour
{
    public ItemType ItemType;
    [SerializeField] private UI_InventoryButton InventoryButtonTemplate;

    public ScriptableListItemData InventoryList;
    public ScriptableEventItemData OnRemoveAssignItem;

    [SerializeField] private ButtonManager noItemButton;
    [SerializeField] private PanelManager mainContent;

    private List<UI_InventoryButton> _ButtonInstances;

    public RectTransform buttonParent;

    private void OnEnable()
    {
        // Refresh must come first because it creates _ButtonInstances; Clear would fail on the
        // first enable.
        Refresh();
        InventoryList.OnItemCountChanged += InventoryList_OnItemCountChanged;
        OnRemoveAssignItem.OnRaised += OnRemoveAssignItemOnOnRaised;
    }

    private void InventoryList_OnItemCountChanged()
    {
        Clear();
        Refresh();
    }

    public void OnNoItemButtonClick()
    {
        if (mainContent == null)
            return;

        // If no panel is named "Shop", FindIndex gives -1 and the indexer below throws.
        int shopPanelIndex = mainContent.panels.FindIndex(element => element.panelName == "Shop");
        // Passing true also searches inactive children, so the nested shop tabs are found while
        // the Shop panel is still closed.
        PanelManager shopPanels = mainContent.panels[shopPanelIndex].panelObject.GetComponentInChildren<PanelManager>(true);

        mainContent.OpenPanel("Shop");

        // Types without a case open only the Shop panel, with no tab chosen.
        switch (ItemType)
        {
            case ItemType.Rod:
                shopPanels.OpenPanel("Rods");
                break;
            case ItemType.Reel:
                shopPanels.OpenPanel("Reels");
                break;
            case ItemType.Line:
                shopPanels.OpenPanel("Lines");
                break;
            case ItemType.Bobber:
                shopPanels.OpenPanel("Bobbers");
                break;
            case ItemType.Hook:
                shopPanels.OpenPanel("Hooks");
                break;
            case ItemType.Lure:
                shopPanels.OpenPanel("Lures");
                break;
            case ItemType.Bait:
                shopPanels.OpenPanel("Baits");
                break;
        }
    }

    private void OnRemoveAssignItemOnOnRaised(BaseItemData obj)
    {
        Clear();
        Refresh();
    }

    private void OnDisable()
    {
        Clear();
        InventoryList.OnItemCountChanged -= InventoryList_OnItemCountChanged;
        OnRemoveAssignItem.OnRaised -= OnRemoveAssignItemOnOnRaised;
    }

    private void Refresh()
    {
        _ButtonInstances = new List<UI_InventoryButton>();

        foreach (var itemData in InventoryList)
        {
            ItemType itemType = itemData.ItemType;

            if (itemType != ItemType)
                continue;

            UI_InventoryButton uiButton = LeanPool.Spawn(InventoryButtonTemplate, buttonParent, false);
            uiButton.Initialize(itemData,itemType);
            _ButtonInstances.Add(uiButton);

            uiButton.gameObject.SetActive(true);

        }

        noItemButton.gameObject.SetActive(_ButtonInstances.Count == 0);
    }

    private void Clear()
    {
        foreach (var uiButton in _ButtonInstances)
        {
            // Buttons already destroyed compare equal to null in Unity and are skipped.
            if (uiButton != null)
                LeanPool.Despawn(uiButton);
        }
        _ButtonInstances.Clear();
    }
}
