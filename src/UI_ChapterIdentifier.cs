/*
 * Greys out a chapter's UI effect when the chapter is locked and clears the filter otherwise. The
 * check runs again each time the object is enabled, and it does nothing if either reference is
 * missing.
 */
using Michsky.UI.Heat;
using Coffee.UIEffects;
using UnityEngine;
using UnityEngine.Serialization;

public class UI_ChapterIdentifier : MonoBehaviour
{
    [SerializeField] private ChapterIdentifier chapterIdentifier;
    [SerializeField] private UIEffect uiEffect;

    private void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (chapterIdentifier == null || uiEffect == null) return;
        
        if (chapterIdentifier.isLocked)
        {
            uiEffect.toneFilter = ToneFilter.Grayscale;
        }
        else
        {
            uiEffect.toneFilter = ToneFilter.None;
        }
    }
}
