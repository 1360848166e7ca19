/*
 * Builds the shop's list of item buttons for one item type, and rebuilds it whenever the search
 * text, the sort choice or the parent panel manager's active panel changes. Refresh does nothing
 * unless this panel is the one currently shown. Otherwise it clears the old buttons, filters the
 * profile's item database by type and search, sorts the result, spawns one button per item and
 * selects the first item. Disabling unsubscribes and clears the buttons.
 */
using System;
using System.Linq;
using Michsky.UI.Heat;
using Obvious.Soap;
using UFS3;
using UnityEngine;
using UnityEngine.Events;

public class UI_GearShopPanel : MonoBehaviour
{
    public ItemType itemType;
    [SerializeField] private UI_ItemDataButton _ButtonTemplate;
    [SerializeField] private PlayerProfile _PlayerProfile;
    [SerializeField] private Transform _ButtonParent;

    [SerializeField] private IntVariable _Shop_CurrentItemIDSelected;
    [SerializeField] private StringVariable _Shop_Search;
    [SerializeField] private IntVariable _Shop_Sort;

    private void OnEnable()
    {
        _Shop_Search.OnValueChanged += _Shop_Search_OnValueChanged;
        _Shop_Sort.OnValueChanged += _Shop_Sort_OnValueChanged;
        
        var _panelManager = GetComponentInParent<PanelManager>();
        _panelManager?.onPanelChanged.AddListener(PanelManagerOnPanelChanged);
        
        // Builds right away so the list is filled when the panel opens, not only after the next
        // search or sort change.
        Refresh();
    }

    private void OnDisable()
    {

        _Shop_Search.OnValueChanged -= _Shop_Search_OnValueChanged;
        _Shop_Sort.OnValueChanged -= _Shop_Sort_OnValueChanged;
        
        var _panelManager = GetComponentInParent<PanelManager>();
        _panelManager?.onPanelChanged.RemoveListener(PanelManagerOnPanelChanged);
        
        CleanUp();
    }

    public void CleanUp()
    {
        foreach (var itemButton in _ButtonParent.GetComponentsInChildren<UI_ItemDataButton>())
            Destroy(itemButton.gameObject);
    }

    private void _Shop_Search_OnValueChanged(string obj)
    {
        Refresh();
    }

    private void _Shop_Sort_OnValueChanged(int obj)
    {
        Refresh();
    }

    private void PanelManagerOnPanelChanged(int index)
    {
        Refresh();
    }

    public void Refresh()
    {
        var _panelManager = GetComponentInParent<PanelManager>();
        // Hidden panels skip the rebuild, so only the visible shop panel reacts to the shared
        // search and sort values.
        if (_panelManager.panels[_panelManager.currentPanelIndex].panelObject.gameObject != this.gameObject)
            return;
        
        // Cleared first so the loop below selects the first listed item; with no matching items it
        // stays -1.
        _Shop_CurrentItemIDSelected.Value = -1;

        CleanUp();
        var items = _PlayerProfile.ItemDatabase.Items.Where(item => ((IItemType) item).ItemType == itemType);

        var search = _Shop_Search.Value;
        if (!String.IsNullOrEmpty(search))
        {
            // Case-insensitive substring match: the search "rod" keeps "Carbon Rod".
            items = items.Where(item => item.name != null && item.name.ToLowerInvariant().Contains(search.ToLowerInvariant()));
        }

        var sortMethod = (ItemSortMethod) _Shop_Sort.Value;

        // Any sort value outside the three cases keeps the database order.
        items = sortMethod switch
        {
            ItemSortMethod.Name => items.OrderBy(i => i.name),
            ItemSortMethod.PriceAscending => items.OrderBy(i => i.Price),
            ItemSortMethod.PriceDescending => items.OrderByDescending(i => i.Price),
            _ => items
        };
        
        foreach (BaseItemData item in items)
        {
            if (_Shop_CurrentItemIDSelected.Value < 0)
            {
                _Shop_CurrentItemIDSelected.Value = item.ID;
            }
            var itemButton = Instantiate(_ButtonTemplate, _ButtonParent);
            itemButton.Initialize(item);
        }
    }
}
