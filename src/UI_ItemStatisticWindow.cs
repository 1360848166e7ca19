/*
 * Shows a hover window with an item's name, icon, stats and description next to the inventory or
 * slot-assign button under the pointer. PointerEnterHandler reads the item from whichever of the
 * two button types the object carries, remembers that object and opens the window.
 * PointerExitHandler closes it only for the object that opened it, so an exit from another object
 * does nothing. Update closes the window when the focused object is destroyed, and replays "In" if
 * the window should show but is fully transparent.
 */
using Michsky.UI.Heat;
using System.Collections.Generic;
using UFS3;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_ItemStatisticWindow : MonoBehaviour
{
    [SerializeField] private ModalWindowManager modalWindowManager;

    [SerializeField] private TextMeshProUGUI _Name;
    [SerializeField] private Image _Image;
    [SerializeField] private TextMeshProUGUI _Parameters;
    [SerializeField] private TextMeshProUGUI _Description;

    [SerializeField] private float XpositionOffsetForItemPanel;
    [SerializeField] private float XpositionOffsetForSetPanel;

    private GameObject currentlyFocusedObject;
    private BaseItemData itemData;

    private bool isShowing;
    private CanvasGroup canvasGroup;
    private Animator animator;

    private void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        animator = GetComponent<Animator>();
    }

    private void Update()
    {
        if (isShowing)
        {
            // A destroyed focused object compares equal to null, and passing that same reference
            // satisfies PointerExitHandler's identity check, so the window closes.
            if (currentlyFocusedObject == null)
                PointerExitHandler(currentlyFocusedObject);
        }

        if (isShowing && canvasGroup.alpha == 0)
            animator.Play("In");

    }

    public void PointerEnterHandler(GameObject go)
    {
        itemData = TryGetItem(go);

        // Objects carrying neither button type leave the window as it is.
        if (itemData == null)
        {
            itemData = null;
            return;
        }

        currentlyFocusedObject = go;
        isShowing = true;
        modalWindowManager.OpenWindow();
        Refresh();
    }

    public void PointerExitHandler(GameObject go)
    {
        if (go != currentlyFocusedObject) return;

        currentlyFocusedObject = null;
        itemData = null;
        isShowing = false;
        modalWindowManager.CloseWindow();
    }



    private void Refresh()
    {
        // Instantiated copies carry a "(Clone)" suffix, which is stripped for display: "Pike
        // Lure(Clone)" becomes "Pike Lure".
        _Name.text = itemData.name.Replace("(Clone)", "").TrimEnd();
        _Image.sprite = itemData.Icon;
        _Parameters.text = GetParametersString(itemData);
        _Description.text = GetDescriptionString(itemData);
        GetComponent<RectTransform>().anchoredPosition = GetAnchoredPosition(currentlyFocusedObject);
    }

    private BaseItemData TryGetItem(GameObject go)
    {
        BaseItemData item = null;

        // An inventory button takes priority when both components are present.
        if (go.TryGetComponent(out UI_InventoryButton inventoryButton))
        {
            item = inventoryButton.ItemData;
        }
        else
        {
            if (go.TryGetComponent(out UI_SlotItemAssignButton assignButton))
            {
                item = assignButton.ItemData;
            }
        }

        return item;
    }

    private Vector2 GetAnchoredPosition(GameObject go)
    {
        // Only the X offset differs by button type; objects with neither button stay at the
        // origin.
        Vector2 pos = Vector2.zero;

        if (go.TryGetComponent(out UI_InventoryButton inventoryButton))
        {
            pos = new Vector2(XpositionOffsetForItemPanel, 0);
        }
        else
        {
            if (go.TryGetComponent(out UI_SlotItemAssignButton assignButton))
            {
                pos = new Vector2(XpositionOffsetForSetPanel, 0);
            }
        }

        return pos;
    }

    private string GetParametersString(BaseItemData item)
    {
        string parameters = "";
        parameters += $"{item.StatisticText}";

        return parameters;
    }

    private string GetDescriptionString(BaseItemData item)
    {
        string description = item.Description;

        ItemType type = item.ItemType;

        // Lures and baits get a "Best for:" heading followed by their attracted fish names joined
        // by commas, such as "Pike, Perch"; other types keep the plain description.
        switch (type)
        {
            case ItemType.Lure:
                description += "\n<size=32><b>Best for:</b></size>\n";
                LureData lure = item as LureData;
                List<string> lureFishNames = new List<string>();
                lure.attractedFish.ForEach(fish => lureFishNames.Add(fish.FishName));
                description += string.Join(", ", lureFishNames);
                break;
            case ItemType.Bait:
                description += "\n<size=32><b>Best for:</b></size>\n";
                BaitData bait = item as BaitData;

                List<string> baitFishNames = new List<string>();
                bait.attractedFish.ForEach(fish => baitFishNames.Add(fish.FishName));
                description += string.Join(", ", baitFishNames);
                break;
            default:
                break;
        }

        return description;
    }





}
