/*
 * Opens the exit modal on the exit hotkey, but only while the in-game main menu is disabled.
 */
using Michsky.UI.Heat;
using Obvious.Soap;
using UnityEngine;

public class UI_Modal_Exit : MonoBehaviour
{
    public BoolVariable IsInGameMainMenuEnabled;
    public void On_Hotkey_Press_Exit()
    {
        if (!IsInGameMainMenuEnabled.Value)
        {
            GetComponent<ModalWindowManager>().OpenWindow();
        }
    }
}
