/*
 * Shows one slot as filled or empty. Initialize sets the item icon, turns on the spark and tints
 * the slot with occupiedColor; SetEmpty hides icon and spark and tints it with emptyColor. Both
 * fetch the slot's own Image on first use and keep it.
 */
using UFS3;
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemBox : MonoBehaviour
{
    [SerializeField] private Image itemImage;
    [SerializeField] private Image sparkImage;

    [SerializeField] private Color emptyColor;
    [SerializeField] private Color occupiedColor;

    private BaseItemData itemData;

    private Image image;

    public void Initialize(BaseItemData itemData)
    {
        image = image ?? GetComponent<Image>();

        this.itemData = itemData;

        itemImage.sprite = itemData.Icon;
        itemImage.enabled = true;

        sparkImage.gameObject.SetActive(true);

        image.color = occupiedColor;
    }

    public void SetEmpty()
    {
        itemImage.enabled = false;
        image = image ?? GetComponent<Image>();
        sparkImage.gameObject.SetActive(false);
        image.color = emptyColor;
    }
}
