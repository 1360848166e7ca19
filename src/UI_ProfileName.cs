/*
 * Shows the profile's name, writing it once on enable and again whenever the profile loads data or
 * is created, then has the LayoutGroupFix component on the same object redo the layout for the new
 * text.
 */
using Michsky.UI.Heat;

using TMPro;

using UnityEngine;

public class UI_ProfileName : MonoBehaviour
{
    public PlayerProfile PlayerProfile;
    [SerializeField]
    private TextMeshProUGUI _ProfileNameText;
    
    private void OnEnable()
    {
        PlayerProfileOnOnLoadData();
        PlayerProfile.OnLoadData += PlayerProfileOnOnLoadData;
        PlayerProfile.OnProfileCreated += PlayerProfileOnOnLoadData;
    }
    
    private void OnDisable()
    {
        PlayerProfile.OnLoadData -= PlayerProfileOnOnLoadData;
        PlayerProfile.OnProfileCreated -= PlayerProfileOnOnLoadData;
    }

    private void PlayerProfileOnOnLoadData()
    {
        _ProfileNameText.text = PlayerProfile.Name;
        GetComponent<LayoutGroupFix>().FixLayout();
    }
}
