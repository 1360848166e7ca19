/*
 * Builds a grid of item boxes at Start by cloning an inactive child template: one filled box for
 * each equipped item, then empty boxes until the cell count is reached.
 */
using UnityEngine;
using UnityEngine.UI;
using Obvious.Soap;
using TMPro;

public class UI_EquipmentPanel_OLD : MonoBehaviour
{
    UI_ItemBox itemBoxTemplate;
    [SerializeField]
    IntVariable itemCellsAmount;

    [SerializeField]
    ScriptableListItemData playerEquipment;


    void Start()
    {
        itemBoxTemplate = GetComponentInChildren<UI_ItemBox>(true);

        // Counts down once per equipped item. If there are more items than cells, it goes negative
        // and no empty boxes are added.
        int missingCells = itemCellsAmount.Value;

        playerEquipment.ForEach(x =>
        {
            UI_ItemBox itemBox = Instantiate(itemBoxTemplate, itemBoxTemplate.transform.parent);

            itemBox.Initialize(x);
            itemBox.gameObject.SetActive(true);
            missingCells--;
        });

        for(int i = 0; i < missingCells; i++)
        {
            var itemBox = Instantiate(itemBoxTemplate, itemBoxTemplate.transform.parent);
            itemBox.SetEmpty();
            itemBox.gameObject.SetActive(true);
        }
    }
}
