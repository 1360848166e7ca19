/*
 * Drives a continue button. The button can be pressed when the profile has a last loaded chapter
 * or the in-game main menu is open. This is checked again on Start and whenever the profile loads
 * data or creates a profile. A click closes the in-game menu if it is open; otherwise it plays the
 * chapter whose ID matches the last loaded one.
 */
using System.Linq;
using Michsky.UI.Heat;
using Obvious.Soap;
using UnityEngine;

public class UI_ContinueGame : MonoBehaviour
{
    public PlayerProfile PlayerProfile;
    public BoolVariable IsInGameMainMenuEnabled;

    private void Start()
    {
        Refresh();
    }

    private void OnEnable()
    {
        PlayerProfile.OnLoadData += Refresh;
        PlayerProfile.OnProfileCreated += Refresh;
    }

    private void OnDisable()
    {
        PlayerProfile.OnLoadData -= Refresh;
        PlayerProfile.OnProfileCreated -= Refresh;
    }

    private void Refresh()
    {
        var button = GetComponent<BoxButtonManager>();

        if (button)
        {
            button.Interactable(!string.IsNullOrEmpty(PlayerProfile.LastLoadedChapterID) || IsInGameMainMenuEnabled.Value);
        }
    }

    public void OnButtonClick()
    {
        if (IsInGameMainMenuEnabled.Value)
        {
            IsInGameMainMenuEnabled.Value = false;
        }
        else if(!string.IsNullOrEmpty(PlayerProfile.LastLoadedChapterID))
        {
            // Inactive objects are included in the search, so a hidden chapter manager is still
            // found.
            var chapterManager = FindFirstObjectByType<ChapterManager>(FindObjectsInactive.Include);

            if (chapterManager)
            {
                var chapterItem = chapterManager.chapters.FirstOrDefault(c => c.chapterID == PlayerProfile.LastLoadedChapterID);
                chapterItem?.onPlay?.Invoke();
            }
        }

    }
}
