/*
 * Chooses the main-menu backdrop once in Start. With the in-game menu enabled it shows the
 * background sprite of the last loaded chapter and hides the shadows. Otherwise it spawns the
 * water prefab into this object's scene.
 */
using System.Linq;
using Michsky.UI.Heat;
using Obvious.Soap;
using QFSW.QC.Actions;
using UnityEngine;
using UnityEngine.UI;

public class UI_MainMenuBackground : MonoBehaviour
{
    public PlayerProfile PlayerProfile;
    public BoolVariable IsInGameMainMenuEnabled;

    [SerializeField]
    private Image image;

    [SerializeField]
    private GameObject filter;

    [SerializeField]
    private GameObject shadows;

    [SerializeField]
    private GameObject waterPrefab;

    private void Start()
    {
        if (IsInGameMainMenuEnabled.Value)
        {
            // With no saved chapter id, no ChapterManager or no chapter matching the id, nothing
            // changes and the default backdrop stays.
            if (!string.IsNullOrEmpty(PlayerProfile.LastLoadedChapterID))
            {
                // Inactive objects are included, so a ChapterManager on a disabled object is still
                // found.
                ChapterManager chapterManager = FindFirstObjectByType<ChapterManager>(FindObjectsInactive.Include);
                if (chapterManager)
                {
                    ChapterManager.ChapterItem chapter =
                        chapterManager.chapters.FirstOrDefault(c => c.chapterID == PlayerProfile.LastLoadedChapterID);
                    if (chapter != null)
                    {
                        image.sprite = chapter.background;
                        image.gameObject.SetActive(true);
                        shadows.SetActive(false);
                    }
                }
            }
        }
        else
        {
            Instantiate(waterPrefab, gameObject.scene);
        }
    }
}
