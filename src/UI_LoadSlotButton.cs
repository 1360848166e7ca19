/*
 * Represents one saved profile in the load list. Initialize shows the name and the profile's money
 * with two decimals, so 12.5 becomes "12.50$". For the profile already loaded it adds a gold
 * "[Loaded]" tag, disables loading and hides delete. Clicks only raise string events carrying the
 * profile name. RemoveProfile and LoadProfile take a name and act only when it matches this slot,
 * so one broadcast can reach every slot while a single one responds.
 */
using Michsky.UI.Heat;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_LoadSlotButton : MonoBehaviour
{
    public UnityEvent OnLoadProfile;

    public PlayerProfile PlayerProfile;
    private string _ProfileName;

    [SerializeField] TextMeshProUGUI _NameText;
    [SerializeField] TextMeshProUGUI _DescriptionText;
    [SerializeField] ButtonManager _LoadButton;
    [SerializeField] Button _DeleteButton;


    [SerializeField] private ScriptableEventString On_LoadSlot_LoadClicked;
    [SerializeField] private ScriptableEventString On_LoadSlot_RemoveClicked;


    public void Initialize(string profileName)
    {
        _ProfileName = profileName;
        _NameText.text = _ProfileName;
        string moneyAmount = PlayerProfile.GetMoneyFromProfile(profileName).ToString("F2");

        _DescriptionText.text = $"1 lvl\n{moneyAmount}$";

        if (PlayerProfile.Name.Equals(_ProfileName))
        {
            _NameText.text = _ProfileName + " <color=#FFD700>[Loaded]</color>";
            _LoadButton.Interactable(false);
            _DeleteButton.gameObject.SetActive(false);
        }
    }

    public void RemoveProfileClicked()
    {
        On_LoadSlot_RemoveClicked.Raise(_ProfileName);
    }

    public void LoadProfileClicked()
    {
        On_LoadSlot_LoadClicked.Raise(_ProfileName);
    }

    public void RemoveProfile(string nameToRemove)
    {
        if (_ProfileName != nameToRemove) return;

        PlayerProfile.DeleteProfile(_ProfileName);
        Destroy(gameObject);
    }

    public void LoadProfile(string nameToLoad)
    {
        if (_ProfileName != nameToLoad) return;

        // Listeners run before the profile data is loaded.
        OnLoadProfile?.Invoke();

        PlayerProfile.LoadData(_ProfileName);
    }
}
