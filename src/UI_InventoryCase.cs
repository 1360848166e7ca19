/*
 * Builds a fixed grid of inventory cells and packs the bag's items into it with a first-fit
 * search. Start creates the cell objects into itemCellsGridArray, then places each entry of
 * itemsInBag. TryPutItem flips the covered cells to occupied, and AddItem then spawns the visual
 * item at that cell. The cells' IsEmpty flags are the shared state: when onItemPlaced is raised,
 * RemoveItem frees the item's rectangle and drops it from itemsInBag. CreateGrid must run before
 * any placement, because every other method indexes itemCellsGridArray.
 */
using System.Collections.Generic;
using UFS3;
using UFS3.Old;
using UnityEngine;

public class UI_InventoryCase : MonoBehaviourSingleton<UI_InventoryCase>
{
    [SerializeField] private Vector2Int caseCellsGridSize;

    [SerializeField] private UI_Item itemTemplate;
    [SerializeField] private UI_ItemCell itemCellTemplate;
    [SerializeField] private RectTransform itemBagGridParent;
    [SerializeField] private ScriptableEventItemData onItemPlaced;

    private RectTransform rectTransform;

    public List<BaseItemData> itemsInBag;
    /// <summary>
    /// Indexed [x, y], column first, and filled once by CreateGrid with one cell per position.
    /// </summary>
    public UI_ItemCell[,] itemCellsGridArray;


    public static UI_InventoryCase Instance;

    private void OnEnable()
    {
        onItemPlaced.OnRaised += OnItemPlaced_OnRaised;

    }

    private void OnDisable()
    {
        onItemPlaced.OnRaised -= OnItemPlaced_OnRaised;
    }

    private void Start()
    {
        Instance = this;

        CreateGrid();
        LoadItemsToGrid();
    }

    private void OnItemPlaced_OnRaised(BaseItemData item)
    {
        RemoveItem(item);
    }

    /// <summary>
    /// Marks every cell of the size.x by size.y rectangle starting at fromPos as free. Nothing
    /// checks bounds, so the rectangle must lie inside the grid or the array access throws.
    /// </summary>
    public void ClearItemCells(Vector2Int fromPos, Vector2Int size)
    {
        for (int y = fromPos.y; y < fromPos.y + size.y; y++)
            for (int x = fromPos.x; x < fromPos.x + size.x; x++)
                itemCellsGridArray[x, y].IsEmpty = true;
    }

    /// <summary>
    /// Succeeds only when every cell of the rectangle is inside the grid and free. Each in-bounds
    /// free cell lowers the count by one, and the loops visit exactly size.x * size.y cells, so one
    /// blocked or out-of-range cell keeps the count above zero. In that case it returns false and
    /// marks nothing. For example, a 2x2 item at (3,0) in a 4-wide grid hits x = 4, the count stops
    /// at 2, and the result is false. A zero-area size also returns false.
    /// </summary>
    public bool TryPutItem(Vector2Int fromPos, Vector2Int size)
    {
        int amountCanBeFit = size.x * size.y;

        void ResetValues()
        {
            int xSize = size.x;
            int ySize = size.y;
            List<UI_ItemCell> results = new List<UI_ItemCell>();
        }

        List<UI_ItemCell> results = new List<UI_ItemCell>();

        for (int y = fromPos.y; y < fromPos.y + size.y; y++)
        {
            for (int x = fromPos.x; x < fromPos.x + size.x; x++)
            {
                if (x >= itemCellsGridArray.GetLength(0) || y >= itemCellsGridArray.GetLength(1))
                {
                    ResetValues();
                    continue;
                }

                UI_ItemCell currentCell = itemCellsGridArray[x, y];

                if (!currentCell.IsEmpty)
                {
                    ResetValues();
                    continue;
                }

                amountCanBeFit--;
                results.Add(currentCell);

                if (amountCanBeFit == 0)
                {
                    results.ForEach(cell => cell.IsEmpty = false);
                    return true;
                }
            }
        }
        return false;
    }

    private void CreateGrid()
    {
        rectTransform = GetComponent<RectTransform>();

        rectTransform.sizeDelta = new Vector2(caseCellsGridSize.x * 100f, caseCellsGridSize.y * 100f);

        itemCellsGridArray = new UI_ItemCell[caseCellsGridSize.x, caseCellsGridSize.y];

        for (int y = 0; y < caseCellsGridSize.y; y++)
        {
            for (int x = 0; x < caseCellsGridSize.x; x++)
            {
                UI_ItemCell itemCell = Instantiate(itemCellTemplate, itemCellTemplate.transform.parent);
                itemCell.Initialize(new Vector2Int(x, y));
                itemCell.gameObject.name += $" {x.ToString()} {y.ToString()}";
                itemCell.gameObject.SetActive(true);
                itemCellsGridArray[x, y] = itemCell;
            }
        }
    }

    private void LoadItemsToGrid()
    {
        for (int i = 0; i < itemsInBag.Count; i++)
        {
            BaseItemData currentItem = itemsInBag[i];
            // Places a copy so the assets are not written to by the grid; the copy replaces the
            // asset in itemsInBag, so RemoveItem finds the item the grid reports.
            itemsInBag[i] = Instantiate(currentItem);
            AddItem(itemsInBag[i]);
        }
    }

    private void KillItems()
    {
        foreach (var item in GetComponentsInChildren<UI_Item>())
        {
            if (item != itemTemplate)
                Destroy(item.gameObject);
        }

        foreach (var cell in GetComponentsInChildren<UI_ItemCell>())
        {
            if (cell != itemCellTemplate)
                Destroy(cell.gameObject);
        }
    }

    /// <summary>
    /// Row-major first fit: the first cell, scanning left to right and then downward, whose
    /// rectangle TryPutItem accepts becomes the item's top-left corner. If nothing fits, the item
    /// only gets a log line but stays in itemsInBag.
    /// </summary>
    private void AddItem(BaseItemData item)
    {
        for (int row = 0; row < caseCellsGridSize.y; row++)
        {
            for (int column = 0; column < caseCellsGridSize.x; column++)
            {
                UI_ItemCell cell = itemCellsGridArray[column, row];

                if (cell.IsEmpty && TryPutItem(new Vector2Int(column, row), new Vector2Int(item.Width, item.Height)))
                {
                    UI_Item uiItem = Instantiate(itemTemplate, transform);
                    uiItem.Initialize(item, cell.GridPosition);
                    uiItem.gameObject.SetActive(true);

                    // Shifts from the template's anchored position by 100 units per column and
                    // minus 100 per row, since rows grow downward; the cell at (2, 1) moves by
                    // (200, -100).
                    uiItem.transform.GetComponent<RectTransform>().anchoredPosition += new Vector2(cell.GridPosition.x * 100, cell.GridPosition.y * -100);

                    Debug.Log($"CREATED ITEM {item.name} for slot {cell.name}");

                    return;
                }
            }
        }

        Debug.Log("NO PLACE FOR ITEM");

    }

    /// <summary>
    /// Relies on item.GridPosition and item.Size describing the occupied rectangle. An item missing
    /// from itemsInBag still has that rectangle freed.
    /// </summary>
    public void RemoveItem(BaseItemData item)
    {
        ClearItemCells(item.GridPosition, item.Size);
        itemsInBag.Remove(item);
    }
}
