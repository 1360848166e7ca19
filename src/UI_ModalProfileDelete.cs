/*
 * Remembers the profile picked for deletion and raises a string event with it on confirm.
 * Confirming before any pick, or with an empty name, does nothing.
 */
using Obvious.Soap;
using UnityEngine;

public class UI_ModalProfileDelete : MonoBehaviour
{
    [SerializeField]
    private ScriptableEventString On_ModalProfileDelete_ConfirmClicked;

    private string profileToDelete;

    public void OnLoadSlotRemoveClicked(string profileToDelete)
    {
        this.profileToDelete = profileToDelete;
    }

    public void OnConfirmClicked()
    {
        if(string.IsNullOrEmpty(profileToDelete))
            return;
        
        On_ModalProfileDelete_ConfirmClicked.Raise(profileToDelete);
    }
}
