/*
 * Frees and shows the cursor whenever the home panel opens and, if the menu was opened for the
 * inventory, switches to the Inventory panel.
 */
using Michsky.UI.Heat;
using UnityEngine;

public class UI_HomePanel : MonoBehaviour
{
    
    [SerializeField] private ScriptableMenuOpenReasonVariable mainMenu_OpenReason;
    private void OnEnable()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        
        if (mainMenu_OpenReason.Value == MenuOpenReason.Inventory)
        {
            // Reset first so later openings land on home.
            mainMenu_OpenReason.Value = MenuOpenReason.Home;
            GetComponentInParent<PanelManager>().OpenPanel("Inventory");
        }
        
    }
}
