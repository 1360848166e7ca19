/*
 * At Start, clones the button template once per fishing set in the list. Each clone goes under the
 * template's own parent, is initialised with its set and is activated. The template itself is left
 * as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using Obvious.Soap;

public class UI_FishingSetsPanel : MonoBehaviour
{
    [SerializeField] ScriptableListFishingSetData fishingSets;
    [SerializeField] UI_FishingSetButton fishingSetButtonTemplate;
    
    void Start()
    {
        foreach(var set in fishingSets)
        {
            var buttonClone = Instantiate(fishingSetButtonTemplate, fishingSetButtonTemplate.transform.parent);
            buttonClone.Initialize(set);
            buttonClone.gameObject.SetActive(true);
        }
    }
}
