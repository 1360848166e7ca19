/*
 * Rebuilds the fish record list each time the menu is enabled. It destroys the old buttons, then
 * adds one button per record under ButtonParent, or shows the no-records text when there are none.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_FishBookMenu : MonoBehaviour
{
    public PlayerProfile PlayerProfile;
    public UI_FishRecordButton FishButtonTemplate;
    public Transform ButtonParent;
    public GameObject NoRecordsText;

    private void OnEnable()
    {
        CreateFishMenuButtons();
    }

    private void CreateFishMenuButtons()
    {
        Clear();

        List<FishData> models = PlayerProfile.FishRecords;

        if (models.Count == 0)
        {
            NoRecordsText.SetActive(true);
            return;
        }

        NoRecordsText.SetActive(false);

        for (int i = 0; i < models.Count; i++)
        {
            UI_FishRecordButton newButton = Instantiate(FishButtonTemplate, ButtonParent);
            newButton.Initialize(models[i]);
        }
    }

    void Clear()
    {
        var list = ButtonParent.GetComponentsInChildren<UI_FishRecordButton>();

        foreach (var r in list)
        {
            // Destroy takes effect at the end of the frame, so the old buttons still exist while
            // the new ones are created.
            Destroy(r.gameObject);
        }
    }
}
