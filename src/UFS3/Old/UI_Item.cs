/*
 * Shows one inventory item on a grid of 100-pixel cells. The player can drag it to another cell,
 * hover over it for a tooltip, and right-click to equip a rod or attach gear to it. A drag frees
 * the item's cells and tracks the cell under its top-left corner. On release it asks the inventory
 * to occupy the new cells and falls back to the old ones on failure. A static field allows one
 * drag at a time, and Soap events keep equipped labels and removed views in step across items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace UFS3.Old {
    public class UI_Item : MonoBehaviour, IBeginDragHandler, IDragHandler,
        IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
        /// <summary>
        /// Shared by all items. It is set at drag start and cleared at drag end, so no other item
        /// can start a drag meanwhile.
        /// </summary>
        private static UI_Item CurrentDragingItem;

        public Image itemIcon;

        Transform originalParent;

        private Canvas canvas;

        private Vector3 dragStartPos;
        private RectTransform rectTransform;

        BaseItemData itemData;
        [SerializeField] private ItemDataVariable currentRod;

        Vector2Int gridPos;

        public UI_ItemTooltip itemTooltip;

        [SerializeField] GameObject equipedTextObject;

        [SerializeField] ScriptableEventItemData onRodChange;
        [SerializeField] ScriptableEventItemData onItemPlaced;
        [SerializeField] ScriptableEventItemData onItemCantPlaced;
        [SerializeField] private UI_ItemSockets gearSockets;
        /// <summary>
        /// Fetches the RectTransform itself because this can run before Start. Size is 100 pixels
        /// per cell, so a 2 by 3 item becomes 200 by 300.
        /// </summary>
        public void Initialize(BaseItemData itemData, Vector2Int gridPos) {
            rectTransform = GetComponent<RectTransform>();
            itemData.GridPosition = gridPos;
            this.gridPos = gridPos;
            this.itemData = itemData;
            itemIcon.sprite = itemData.Icon;
            rectTransform.sizeDelta = new Vector2(itemData.Width * 100, itemData.Height * 100);
        }

        private GameObject touchedCell;

        private void Start() {
            rectTransform = GetComponent<RectTransform>();
            canvas = GetComponentInParent<Canvas>();
        }

        private void OnEnable() {
            onRodChange.OnRaised += OnItemEquip_OnRaised;
            onItemPlaced.OnRaised += OnItemPlaced_OnRaised;
        }


        private void OnDisable() {
            onRodChange.OnRaised -= OnItemEquip_OnRaised;
            onItemPlaced.OnRaised -= OnItemPlaced_OnRaised;
        }

        /// <summary>
        /// Items are matched by reference, so placing this item's data elsewhere removes this view.
        /// </summary>
        private void OnItemPlaced_OnRaised(BaseItemData placedItem) {
            if (itemData == placedItem) {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Every item hides its equipped label on any rod change; the newly equipped rod shows its
        /// own label again after raising the event.
        /// </summary>
        private void OnItemEquip_OnRaised(BaseItemData obj) {
            equipedTextObject.SetActive(false);
        }


        public void OnBeginDrag(PointerEventData eventData) {
            if (CurrentDragingItem != null) return;
            CurrentDragingItem = this;
            dragStartPos = transform.position;

            originalParent = transform.parent;

            // Lets the cell raycast in OnDrag hit what lies under the item instead of the item's
            // own icon.
            itemIcon.raycastTarget = false;

            // Frees the item's own footprint so it does not block itself when dropped back nearby.
            UI_InventoryCase.Instance.ClearItemCells(gridPos, itemData.Size);
        }

        public void OnDrag(PointerEventData eventData) {
            // Runs before the drag guard, so the tooltip hides on every drag event.
            itemTooltip.SetOff();

            if (CurrentDragingItem != this) return;
            transform.position = eventData.position;
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1 is
            // the top-left corner used as the drop anchor.
            var grabbedItemTopLeft = corners[1];

            PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
                { position = grabbedItemTopLeft };
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, results);
            // Reset on every drag event so that moving off the grid leaves no stale cell; when
            // several tagged cells are hit, the last one wins.
            touchedCell = null;
            if (results.Count > 0) {
                foreach (RaycastResult result in results) {
                    if (result.gameObject.CompareTag("ItemCell")) {
                        touchedCell = result.gameObject;
                        Debug.Log($"results: {result.gameObject.name}");
                    }
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData) {
            if (CurrentDragingItem != this) return;
            var succeed = false;
            // The view snaps back to its start first and moves only when placement succeeds.
            transform.SetParent(originalParent);
            itemIcon.raycastTarget = true;
            transform.position = dragStartPos;
            if (touchedCell != null) {
                UI_ItemCell itemCell = touchedCell.GetComponent<UI_ItemCell>();
                succeed = UI_InventoryCase.Instance.TryPutItem(itemCell.GridPosition, itemData.Size);
                if (succeed) {
                    RectTransform rectTransform = (RectTransform)transform;
                    rectTransform.anchoredPosition = Vector2.zero;
                    // Grid x grows to the right and y grows downward, so cell (2,1) gives anchored
                    // position (200,-100); z is then zeroed.
                    rectTransform.anchoredPosition +=
                        new Vector2(itemCell.GridPosition.x * 100, itemCell.GridPosition.y * -100);
                    rectTransform.anchoredPosition3D =
                        new Vector3(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y, 0);

                    gridPos = itemCell.GridPosition;
                    itemData.GridPosition = gridPos;
                }
            }

            if (!succeed) {
                // Re-occupies the original cells that were freed at drag start.
                UI_InventoryCase.Instance.TryPutItem(gridPos, itemData.Size);
            }

            CurrentDragingItem = null;
        }

        public void OnPointerExit(PointerEventData eventData) {
            itemTooltip.SetOff();
        }

        public void OnPointerEnter(PointerEventData eventData) {
            itemTooltip.DrawItemData(itemData);
        }

        public void OnPointerClick(PointerEventData eventData) {
            void AttachHandler() {
                // Assumes currentRod holds RodData, as the rod branch below sets it; AttachGear
                // refuses a slot that is already filled.
                var pickRod = (RodData)currentRod.Value;

                if (!pickRod.AttachGear(itemData)) {
                    onItemCantPlaced.Raise(itemData);
                    return;
                }

                // Adds the attached item to the sockets of each view showing this rod, then drops
                // this item from the inventory and destroys its view.
                var items = FindObjectsByType<UI_Item>(FindObjectsSortMode.None);
                foreach (var uiItem in items) {
                    if (uiItem.itemData == pickRod) {
                        uiItem.SocketItem(itemData);
                    }
                }

                UI_InventoryCase.Instance.RemoveItem(itemData);
                Destroy(gameObject);
            }

            if (eventData.button == PointerEventData.InputButton.Right) {
                // Right-clicking the equipped rod unequips it, and the null event hides every
                // label.
                if (equipedTextObject.activeSelf) {
                    currentRod.Value = null;
                    onRodChange.Raise(null);
                    return;
                }

                if (itemData is RodData) {
                    currentRod.Value = itemData;
                    onRodChange.Raise(itemData);

                    equipedTextObject.SetActive(true);
                    return;
                }

                // The Unity object's bool test is false when no rod is equipped, so gear then
                // falls through to Use.
                if (currentRod.Value && itemData is ReelData) {
                    AttachHandler();
                    return;
                }

                if (currentRod.Value && itemData is LineData) {
                    AttachHandler();
                    return;
                }

                if (currentRod.Value && itemData is LureData) {
                    AttachHandler();
                    return;
                }

                itemData.Use();
            }
        }

        public void SocketItem(BaseItemData itemData) {
            gearSockets.AddToSocket(itemData);
        }
    }
}
