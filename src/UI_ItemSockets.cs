/*
 * Mirrors reel, line and lure items onto three socket images. AddToSocket shows the item's icon in
 * the matching image, and RemoveFromSocket hides that image while leaving its sprite in place. The
 * type checks run in order and the first match wins; items of any other type are ignored by both
 * methods.
 */
using UFS3;
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemSockets : MonoBehaviour
{
    [SerializeField] private Image reelImage;
    [SerializeField] private Image lineImage;
    [SerializeField] private Image lureImage;

    public void AddToSocket(BaseItemData item)
    {
        if (item is ReelData)
        {
            SetImage(item.Icon, reelImage);
            return;
        }

        if (item is LineData)
        {
            SetImage(item.Icon, lineImage);
            return;
        }

        if (item is LureData)
        {
            SetImage(item.Icon, lureImage);
            return;
        }
    }

    public void RemoveFromSocket(BaseItemData item)
    {
        if (item is ReelData)
        {
            DisableImage(ref reelImage);
            return;
        }

        if (item is LineData)
        {
            DisableImage(ref lineImage);
            return;
        }

        if (item is LureData)
        {
            DisableImage(ref lureImage);
            return;
        }
    }

    private void SetImage(Sprite icon, Image image)
    {
        Debug.Log("DONE");
        image.sprite = icon;
        image.enabled = true;
    }

    private void DisableImage(ref Image image)
    {
        image.enabled = false;
    }
}
