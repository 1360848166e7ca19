/*
 * Fills a record entry's icon, name and weight text from the fish data. It scales the icon between
 * 0.3 and 1 by weight over maximum weight, e.g. a fish at a quarter of its maximum gets 0.475.
 */
using UnityEngine;
using Michsky.UI.Heat;

public class UI_FishRecordButton : MonoBehaviour, IInitializable<FishData>
{
    ShopButtonManager _shopButtonManager;

    [SerializeField] Transform IconTransform;

    public void Initialize(FishData data)
    {
        _shopButtonManager = GetComponent<ShopButtonManager>();

        _shopButtonManager.SetIcon(data.icon);
        _shopButtonManager.SetText(data.fishName);
        _shopButtonManager.buttonDescription = $"{data.Weight:0.00} kg";
        _shopButtonManager.UpdateUI();

        float t = data.Weight / data.MaxWeight;
        float scale = Mathf.Lerp(0.3f, 1f, t);

        IconTransform.localScale = Vector3.one * scale;

        gameObject.name += data.name;
    }
}
