/*
 * Drives one shop entry. Initialize stores the item and fills in the name, icon and price.
 * CheckIsAvailableByPrice highlights the entry when its ID matches the shared selection and colors
 * the purchase button by whether the profile can afford it. Clicking writes the item's ID into the
 * shared IntVariable, whose change makes each enabled entry re-check its highlight. AddItem buys a
 * copy of the item and raises OnPurshare, so all entries recompute affordability against the new
 * balance.
 */
using Michsky.UI.Heat;
using Obvious.Soap;
using UFS3;
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemDataButton : MonoBehaviour
{
    private BaseItemData _ItemData;

    public PlayerProfile PlayerProfile;

    [SerializeField] private ShopButtonManager _ShopButtonManager;

    [SerializeField] private IntVariable _Shop_CurrentItemIDSelected;
    [SerializeField] private CanvasGroup _Highlight;

    [SerializeField] private Image _PurchaseButtonBackground;
    [SerializeField] private ItemButtonParameters _ItemButtonParameters;

    public ScriptableEventNoParam OnNotRequiredMoneyHave;
    public ScriptableEventNoParam OnPurshare;

    private void OnEnable()
    {
        _Shop_CurrentItemIDSelected.OnValueChanged += CurrentItemIDSelectedInShop_OnValueChanged;
        OnPurshare.OnRaised += CheckIsAvailableByPrice;
    }

    private void OnDisable()
    {
        _Shop_CurrentItemIDSelected.OnValueChanged -= CurrentItemIDSelectedInShop_OnValueChanged;
        OnPurshare.OnRaised -= CheckIsAvailableByPrice;
    }

    private void CurrentItemIDSelectedInShop_OnValueChanged(int id)
    {
        CheckIsAvailableByPrice();
    }

    public void OnButtonClick()
    {
        _Shop_CurrentItemIDSelected.Value = _ItemData.ID;
        _ShopButtonManager.OnPointerEnter(null);
    }

    public void Initialize(BaseItemData itemData)
    {
        _ItemData = itemData;
        Refresh();
    }

    public void AddItem()
    {
        // Strict comparison: with Money 50 and Price 50 the purchase goes through and leaves 0.
        if (PlayerProfile.Money < _ItemData.Price)
        {
            OnNotRequiredMoneyHave.Raise();
            return;
        }

        PlayerProfile.AddItem(Instantiate(_ItemData), false);
        PlayerProfile.Money -= _ItemData.Price;
        OnPurshare.Raise();
    }

    private void CheckIsAvailableByPrice()
    {
        _Highlight.alpha = (_Shop_CurrentItemIDSelected.Value == _ItemData.ID) ? 1 : 0;
        _PurchaseButtonBackground.color = PlayerProfile.Money < _ItemData.Price ? _ItemButtonParameters.itemBlockedColor : _ItemButtonParameters.itemAvailableColor;
    }

    public void Refresh()
    {
        // Unity's bool conversion returns early when no item is set or it has been destroyed.
        if (!_ItemData)
            return;

        _ShopButtonManager.SetText(_ItemData.name);
        _ShopButtonManager.SetIcon(_ItemData.Icon);
        _ShopButtonManager.SetPrice(_ItemData.Price.ToString());

        CheckIsAvailableByPrice();
    }
}
