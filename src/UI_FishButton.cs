/*
 * Sets up one sellable fish entry from the fish data and its index in the net. On sell, it raises
 * the index event and then the general sell event.
 */
using UnityEngine;
using Michsky.UI.Heat;
using Obvious.Soap;

public class UI_FishButton : MonoBehaviour, IInitializable<FishData, int>
{
    ShopButtonManager _shopButtonManager;

    int _FishNetID;

    public ScriptableEventInt OnSellFishFromFishNetClick;
    public ScriptableEventNoParam OnSell;

    public Transform IconTransform;

    public void Initialize(FishData data, int idFromFishNet)
    {
        _shopButtonManager = GetComponent<ShopButtonManager>();

        _shopButtonManager.SetIcon(data.icon);
        _shopButtonManager.SetText(data.fishName);
        _shopButtonManager.buttonDescription = $"{data.Weight:0.00} kg"; 
        _shopButtonManager.UpdateUI();

        _shopButtonManager.SetPrice(data.GetPrice.ToString("0.00"));
        _FishNetID = idFromFishNet;

        // The icon scale grows with weight relative to the maximum weight: 0.3 at zero weight up
        // to 1 at full weight, e.g. half the maximum gives 0.65. Lerp clamps t to 0..1.
        float t = data.Weight / data.MaxWeight;
        float scale = Mathf.Lerp(0.3f, 1f, t);

        IconTransform.localScale = Vector3.one * scale;

        gameObject.name += data.name;
    }

    public void SellFish()
    {
        OnSellFishFromFishNetClick.Raise(_FishNetID);
        OnSell.Raise();
    }
}
