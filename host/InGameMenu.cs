using Obvious.Soap;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// The map's in-game menu as the scene's listeners join it: Esc (OnMainMenuButtonPressed) and I
    /// (OnInventoryButtonPressed, with the Inventory open reason) set IsInGameMainMenuEnabled, which loads
    /// "Main Menu" over the map through the game's own scene manager and blocks play input; the flag going
    /// false (Continue) unloads it again.
    /// </summary>
    public class InGameMenu : MonoBehaviour
    {
        public BoolVariable IsInGameMainMenuEnabled;
        public BoolVariable IsInventoryEnabled;
        public ScriptableMenuOpenReasonVariable mainMenu_OpenReason;

        void OnEnable() => IsInGameMainMenuEnabled.OnValueChanged += MenuChanged;
        void OnDisable() => IsInGameMainMenuEnabled.OnValueChanged -= MenuChanged;

        public void Open() => IsInGameMainMenuEnabled.Value = true;

        public void OpenInventory()
        {
            if (IsInGameMainMenuEnabled.Value) return;
            mainMenu_OpenReason.Value = MenuOpenReason.Inventory;
            Open();
        }

        void MenuChanged(bool open)
        {
            IsInventoryEnabled.Value = open;
            if (open) UFS3.Management.SceneManager.LoadAsync("Main Menu", LoadSceneMode.Additive);
            else UFS3.Management.SceneManager.UnloadScene("Main Menu");
        }
    }
}
