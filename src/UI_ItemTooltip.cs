/*
 * Shows an item tooltip that trails the mouse. DrawItemData fills in the name and description,
 * adds a rod's attached line, lure and reel on separate lines, makes the panel opaque and starts a
 * coroutine that moves it each frame. SetOff hides the tooltip and stops every coroutine on this
 * component, which ends the follow loop. Start calls SetOff, so the tooltip begins hidden.
 */
using System.Collections;
using TMPro;
using UFS3;
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemTooltip : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private TextMeshProUGUI nameTextMesh;
    [SerializeField] private TextMeshProUGUI descriptionTextMesh;

    private CanvasGroup canvasGroup;

    private void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        SetOff();
    }

    public void DrawItemData(BaseItemData item)
    {
        string parameters = "\n";

        if (item is RodData)
        {
            RodData currentItem = item as RodData;
            parameters += $"{currentItem.AttachedLine}\n";
            parameters += $"{currentItem.AttachedLure}\n";
            parameters += $"{currentItem.AttachedReel}\n";
        }

        nameTextMesh.text = item.name;
        descriptionTextMesh.text = item.Description + parameters;
        canvasGroup.alpha = 1;
        StartCoroutine(TargetPointer());
    }

    public void SetOff()
    {
        canvasGroup.alpha = 0;
        StopAllCoroutines();
    }

    private IEnumerator TargetPointer()
    {
        while (true)
        {
            transform.position = Input.mousePosition - new Vector3(10, 10);
            yield return null;
        }
    }






}
