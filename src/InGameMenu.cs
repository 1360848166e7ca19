using Obvious.Soap;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The map's in-game menu: Esc (OnMainMenuButtonPressed) and I (OnInventoryButtonPressed, with the
/// Inventory open reason) set IsInGameMainMenuEnabled, which loads "Main Menu" over the map and blocks
/// play input; the flag going false (Continue) unloads it again.
/// </summary>
public class InGameMenu : MonoBehaviour
{
    public BoolVariable IsInGameMainMenuEnabled;
    [SerializeField] private BoolVariable isInventoryEnabled;
    [SerializeField] private ScriptableMenuOpenReasonVariable mainMenu_OpenReason;

    private void OnEnable()
    {
        IsInGameMainMenuEnabled.OnValueChanged += IsInGameMainMenuEnabled_OnValueChanged;
    }

    private void OnDisable()
    {
        IsInGameMainMenuEnabled.OnValueChanged -= IsInGameMainMenuEnabled_OnValueChanged;
    }

    public void Open()
    {
        IsInGameMainMenuEnabled.Value = true;
    }

    public void OpenInventory()
    {
        if (IsInGameMainMenuEnabled.Value) return;
        mainMenu_OpenReason.Value = MenuOpenReason.Inventory;
        Open();
    }

    private void IsInGameMainMenuEnabled_OnValueChanged(bool isOpen)
    {
        isInventoryEnabled.Value = isOpen;
        if (isOpen) UFS3.Management.SceneManager.LoadAsync("Main Menu", LoadSceneMode.Additive);
        else UFS3.Management.SceneManager.UnloadScene("Main Menu");
    }
}
