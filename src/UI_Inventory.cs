/*
 * Shows or hides this object's canvas group from the inventory-enabled flag, toggling alpha,
 * raycast blocking and interactivity together.
 */
using Obvious.Soap;
using UFS3;
using UnityEngine;

public class UI_Inventory : MonoBehaviour
{
    [SerializeField] private BoolVariable isInventoryEnabled;
    private CanvasGroup canvasGroup;

    private void OnEnable()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // Always starts hidden on enable, even if the flag is already true; it shows only after
        // the flag next changes to true.
        SetOff();
        isInventoryEnabled.OnValueChanged += IsInventoryEnabled_OnValueChanged;
    }

    private void OnDisable()
    {
        isInventoryEnabled.OnValueChanged -= IsInventoryEnabled_OnValueChanged;
    }

    private void IsInventoryEnabled_OnValueChanged(bool value)
    {
        if (value)
            SetOn();
        else
            SetOff();
    }

    private void SetOff()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    private void SetOn()
    {
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
    }
}
