using System.Collections.Generic;
using System.Reflection;
using Michsky.UI.Heat;
using TMPro;
using UFS3;
using UFS3.Old;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameHost.ProjectAssets;

namespace GameHost
{
    /// <summary>
    /// The legacy grid inventory of the "Main Menu" scene (the "Bag" panel): UI_InventoryCase with its cell and
    /// item templates, the tooltip and the rod's gear sockets, filled with the catalogue's items; the old
    /// equipment strip; the scene's EventSystem that the drag raycasts use. Cells and items are 100 units
    /// square, laid out from the case's top-left corner.
    /// </summary>
    public static class MainMenuLegacyInventory
    {
        public static void Build(PanelManager panels, Transform home)
        {
            Transform c = panels.transform.parent;
            if (Object.FindFirstObjectByType<EventSystem>() == null) new GameObject("EventSystem").AddComponent<EventSystem>();

            GameObject bag = Ui.Node("Bag", panels.transform, false);
            panels.panels.Add(new PanelManager.PanelItem { panelName = "Bag", panelObject = bag });
            Ui.Open("Back", bag.transform, panels, "Home");
            Ui.Open("Bag", home, panels, "Bag");

            var tooltip = Ui.Filled<UI_ItemTooltip>("Tooltip", bag.transform);
            Ui.Add<CanvasGroup>(tooltip.gameObject).blocksRaycasts = false;

            GameObject caseGo = Ui.Node("Case", bag.transform);
            TopLeft(caseGo);
            Transform cells = Ui.Node("Cells", caseGo.transform).transform;
            Ui.Add<CellLayout>(cells.gameObject);
            GameObject cellGo = Ui.Node("Cell", cells, false);
            TopLeft(cellGo).tag = "ItemCell";
            Ui.Add<Image>(cellGo);
            var cell = Ui.Add<UI_ItemCell>(cellGo);

            var inventoryCase = Ui.Add<UI_InventoryCase>(caseGo);
            Set(inventoryCase, "caseCellsGridSize", new Vector2Int(6, 3));
            Set(inventoryCase, "itemTemplate", ItemTemplate(caseGo.transform, tooltip));
            Set(inventoryCase, "itemCellTemplate", cell);
            Set(inventoryCase, "itemBagGridParent", (RectTransform)cells);
            inventoryCase.itemsInBag = new List<BaseItemData>(Get<ItemDatabase>("ItemDatabase").Items);

            // The old equipment strip: the profile's items in boxes, padded with empty ones.
            var equipment = Ui.Add<UI_EquipmentPanel_OLD>("Equipment", bag.transform);
            var box = Ui.Filled<UI_ItemBox>("Box", equipment.transform, false);
            Ui.Add<Image>(box.gameObject);
            Set(box, "emptyColor", Color.gray);
            Set(box, "occupiedColor", Color.white);

            var refused = Ui.Notice(c.Find("Notices"), "GearRefused", "The rod already holds gear of this kind.");
            Ui.Add<EventListenerItemData>("BagListener", bag.transform)
                .AddResponse(Get<ScriptableEventItemData>("onItemCantPlaced"), Ui.Call<BaseItemData>(_ => refused.OpenWindow()));
        }

        /// <summary>One grid item: its icon, the "Equipped" mark, the reel/line/lure sockets and a name label.</summary>
        static UI_Item ItemTemplate(Transform parent, UI_ItemTooltip tooltip)
        {
            GameObject go = Ui.Node("Item", parent, false);
            TopLeft(go);
            var item = Ui.Add<UI_Item>(go);
            item.itemIcon = Ui.Add<Image>(go);
            item.itemTooltip = tooltip;
            GameObject equipped = Ui.Node("Equipped", go.transform, false);
            Ui.Add<TextMeshProUGUI>(equipped).text = "Equipped";
            Set(item, "equipedTextObject", equipped);
            var sockets = Ui.Filled<UI_ItemSockets>("Sockets", go.transform);
            foreach (Image socket in sockets.GetComponentsInChildren<Image>(true)) socket.enabled = false;
            Set(item, "gearSockets", sockets);
            Ui.Add<ItemLabel>(go).label = Ui.Text("Name", go.transform);
            return item;
        }

        static RectTransform TopLeft(GameObject go)
        {
            var rt = (RectTransform)go.transform;
            rt.pivot = rt.anchorMin = rt.anchorMax = new Vector2(0f, 1f);
            return rt;
        }
    }

    /// <summary>Lays the case's cells out by grid position, as the scene's grid layout group does.</summary>
    public class CellLayout : MonoBehaviour
    {
        void LateUpdate()
        {
            foreach (UI_ItemCell cell in GetComponentsInChildren<UI_ItemCell>())
                ((RectTransform)cell.transform).anchoredPosition = new Vector2(cell.GridPosition.x * 100f, cell.GridPosition.y * -100f);
        }
    }

    /// <summary>
    /// Stands in for the item's icon art: names the grid item after its item and shows the name, its cell, and a
    /// rod's attached reel, line and lure.
    /// </summary>
    public class ItemLabel : MonoBehaviour
    {
        static readonly FieldInfo DataField = typeof(UI_Item).GetField("itemData", BindingFlags.Instance | BindingFlags.NonPublic);
        public TextMeshProUGUI label;

        void OnEnable() => LateUpdate();

        void LateUpdate()
        {
            if (!(DataField.GetValue(GetComponent<UI_Item>()) is BaseItemData data)) return;
            name = data.name.Replace("(Clone)", "");
            string text = $"{name} ({data.GridPosition.x},{data.GridPosition.y})";
            if (data is RodData rod)
                foreach ((string kind, BaseItemData gear) in new[] { ("reel", rod.AttachedReel), ("line", rod.AttachedLine), ("lure", rod.AttachedLure) })
                    if (gear != null) text += $" | {kind}: {gear.name.Replace("(Clone)", "")}";
            label.text = text;
        }
    }
}
