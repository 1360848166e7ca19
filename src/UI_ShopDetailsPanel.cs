/*
 * Fills a shop detail panel for the item whose id is held in a shared variable, and handles buying
 * it. The panel refreshes on start, enable, disable, each selection change and each purchase
 * event; a purchase raises that same event, so the panel redraws after the money drops.
 */
using System.Collections.Generic;

using Obvious.Soap;

using TMPro;
using UFS3;

using UnityEngine;
using UnityEngine.UI;

public class UI_ShopDetailsPanel : MonoBehaviour
{
    public PlayerProfile PlayerProfile;

    [SerializeField]
    private IntVariable _Shop_CurrentItemIDSelected;

    [SerializeField]
    private TextMeshProUGUI _Name;

    [SerializeField]
    private Image _Image;

    [SerializeField]
    private TextMeshProUGUI _Parameters;

    [SerializeField]
    private TextMeshProUGUI _Description;

    [SerializeField]
    private Image _PurchaseButtonBackground;

    [SerializeField]
    private ItemButtonParameters _ItemButtonParameters;

    public ScriptableEventNoParam OnNotRequiredMoneyHave;
    public ScriptableEventNoParam OnPurshare;

    private void Start()
    {
        Refresh();
    }
    
    private void OnEnable()
    {
        _Shop_CurrentItemIDSelected.OnValueChanged += _Shop_CurrentItemIDSelected_OnValueChanged;
        OnPurshare.OnRaised += Refresh;
        Refresh();
    }

    private void OnDisable()
    {
        _Shop_CurrentItemIDSelected.OnValueChanged -= _Shop_CurrentItemIDSelected_OnValueChanged;
        OnPurshare.OnRaised -= Refresh;
        Refresh();
    }

    private void _Shop_CurrentItemIDSelected_OnValueChanged(int id)
    {
        Refresh();
    }

    private void Refresh()
    {
        // A negative id means no selection, and the panel keeps its last contents.
        if (_Shop_CurrentItemIDSelected.Value < 0) return;

        var item = PlayerProfile.ItemDatabase.GetItemById(_Shop_CurrentItemIDSelected.Value);
    
        // Instantiate appends "(Clone)" to the names of copies; it is stripped for display.
        _Name.text = item.name.Replace("(Clone)", "").TrimEnd();
        _Image.sprite = item.Icon;

        _Parameters.text = GetParametersString(item);
        _Description.text = GetDescriptionString(item);

        // The button takes the blocked color when money is below the price, e.g. 100 against 150;
        // equal money counts as affordable.
        _PurchaseButtonBackground.color = PlayerProfile.Money < item.Price? _ItemButtonParameters.itemBlockedColor: _ItemButtonParameters.itemAvailableColor;
    }

    string GetParametersString(BaseItemData item)
    {
        string ret = "";
        ret += item.StatisticText;
        return ret;
    }

    string GetDescriptionString(BaseItemData item)
    {
        string ret = item.Description;
        switch (item.ItemType)
        {
            case ItemType.Lure:
                // Lures and baits get a "Best for:" heading in TextMeshPro rich text, followed by
                // their attracted fish names joined with commas; other types show only the
                // description.
                ret += "\n<size=32><b>Best for:</b></size>\n";
                var lure = (item as LureData);
                var lureFishNames = new List<string>();
                lure.attractedFish.ForEach(fish => lureFishNames.Add(fish.FishName));
                ret += string.Join(", ", lureFishNames);
                break;
            case ItemType.Bait:
                ret += "\n<size=32><b>Best for:</b></size>\n";
                var bait = (item as BaitData);
                var baitFishNames = new List<string>();
                bait.attractedFish.ForEach(fish => baitFishNames.Add(fish.FishName));
                ret += string.Join(", ", baitFishNames);
                break;
        }

        return ret;
    }

    public void AddItem()
    {
        var item = PlayerProfile.ItemDatabase.GetItemById(_Shop_CurrentItemIDSelected.Value);

        if (PlayerProfile.Money < item.Price)
        {
            OnNotRequiredMoneyHave.Raise();

            return;
        }

        // The profile receives a copy made with Instantiate, not the database entry itself; money
        // is deducted only after the affordability check.
        PlayerProfile.AddItem(Instantiate(item), false);
        PlayerProfile.Money -= item.Price;
        OnPurshare.Raise();
    }
}
