/*
 * Remembers the profile chosen for loading and raises the confirm event with it. If
 * OnLoadSlotLoadClicked has not run first, confirming has no effect.
 */
using Obvious.Soap;
using UnityEngine;

public class UI_ModalProfileLoad : MonoBehaviour
{
    [SerializeField]
    private ScriptableEventString On_ModalProfileLoad_ConfirmClicked;

    private string profileToLoad;

    public void OnLoadSlotLoadClicked(string profileToLoad)
    {
        this.profileToLoad = profileToLoad;
    }

    public void OnConfirmClicked()
    {
        if(string.IsNullOrEmpty(profileToLoad))
            return;
        
        On_ModalProfileLoad_ConfirmClicked.Raise(profileToLoad);
    }
}
