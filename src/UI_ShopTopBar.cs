/*
 * Copies the shop's search text and sort choice into shared variables; submitting the field and
 * clicking the button both push the same text.
 */
using System;

using Obvious.Soap;

using TMPro;

using UnityEngine;

public class UI_ShopTopBar : MonoBehaviour
{
    [SerializeField]
    private Michsky.UI.Heat.InputFieldManager _SearchField;

    [SerializeField]
    private Michsky.UI.Heat.ButtonManager _SearchButton;

    [SerializeField]
    private Michsky.UI.Heat.Dropdown _SortDropdown;

    [SerializeField]
    private StringVariable _Shop_Search;

    [SerializeField]
    private IntVariable _Shop_Sort;

    public void OnSearchFieldSubmit()
    {
        _Shop_Search.Value = _SearchField.inputText.text;
    }
    
    public void OnSearchButtonClick()
    {
        _Shop_Search.Value = _SearchField.inputText.text;
    }
    
    public void OnSortDropdownValueChanged()
    {
        var menuCount = Enum.GetNames(typeof(ItemSortMethod)).Length;
        
        // Clamped to the ItemSortMethod members: with three names, index 5 becomes 2 and -1
        // becomes 0.
        var value = Mathf.Clamp(_SortDropdown.selectedItemIndex, 0, menuCount - 1);
        
        _Shop_Sort.Value = value;
    }
}
