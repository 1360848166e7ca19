/*
 * Lists the fish currently in the net. All buttons are rebuilt when the panel is enabled and again
 * whenever a fish is removed from the net. Each button gets its list index, which is the ID it
 * reports when sold, so the rebuild keeps the indices in line with the list after a removal.
 */
using System.Collections.Generic;
using UnityEngine;
using Obvious.Soap;

public class UI_FishNetPanel : MonoBehaviour
{
    public PlayerProfile PlayerProfile;
    public UI_FishButton FishButtonTemplate;
    public Transform FishButtonsParent;
    public ScriptableEventNoParam OnFishRemovedFromNet;
    public GameObject NoFishInNetTextObj;

    private void OnEnable()
    {
        CreateFishMenuButtons();
        OnFishRemovedFromNet.OnRaised += OnSellFish;
    }

    private void OnDisable()
    {
        OnFishRemovedFromNet.OnRaised -= OnSellFish;
    }

    void OnSellFish()
    {
        CreateFishMenuButtons();
    }

    private void CreateFishMenuButtons()
    {
        Clear();

        // An empty net shows the placeholder text and adds no buttons.
        if (PlayerProfile.FishInNet.Count == 0)
        {
            NoFishInNetTextObj.SetActive(true);
            return;
        }

        NoFishInNetTextObj.SetActive(false);

        for (int i = 0; i < PlayerProfile.FishInNet.Count; i++)
        {
            List<FishData> models = PlayerProfile.FishInNet;
            UI_FishButton newButton = Instantiate(FishButtonTemplate, FishButtonsParent);
            newButton.Initialize(models[i], i);
        }
    }

    void Clear()
    {
        var list = FishButtonsParent.GetComponentsInChildren<UI_FishButton>();

        foreach (var r in list)
        {
            Destroy(r.gameObject);
        }
    }
}
