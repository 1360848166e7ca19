// Stand-in for Heat UI (Michsky.UI.Heat) menu pieces: chapters, menu manager, layout fix, graphics settings and localization data.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.UI.Heat
{
    /// <summary>The chapters (maps) the player can start; onPlay is what a chapter's Play does.</summary>
    public class ChapterManager : MonoBehaviour
    {
        public enum ChapterState
        {
            Locked,
            Unlocked
        }

        [Serializable]
        public class ChapterItem
        {
            public string chapterID;
            public string title;
            public Sprite background;
            public ChapterState defaultState = ChapterState.Unlocked;
            public UnityEvent onPlay = new UnityEvent();
        }

        public List<ChapterItem> chapters = new List<ChapterItem>();
        public int currentChapterIndex;
    }

    /// <summary>One chapter's entry in the chapter list.</summary>
    public class ChapterIdentifier : MonoBehaviour
    {
        public bool isLocked;
    }

    public class MenuManager : MonoBehaviour
    {
        /// <summary>When set, the main menu opens without its splash screen.</summary>
        public static bool bypassSplashScreen;
    }

    public class LayoutGroupFix : MonoBehaviour
    {
        /// <summary>Rebuilds the layout of this object; there is no layout pass here, so nothing to do.</summary>
        public void FixLayout()
        {
        }
    }

    /// <summary>Screen resolution setting: the list of resolutions and the one chosen.</summary>
    public class GraphicsManager : MonoBehaviour
    {
        public List<Resolution> resolutions = new List<Resolution>();
        public int currentResolutionIndex;

        public void InitializeResolutions()
        {
            resolutions = new List<Resolution>(Screen.resolutions);
        }

        /// <summary>Applies resolutions[index] to the screen; an index out of range is ignored.</summary>
        public void SetResolution(int index)
        {
            if (index < 0 || index >= resolutions.Count)
                return;
            currentResolutionIndex = index;
            Screen.SetResolution(resolutions[index].width, resolutions[index].height, Screen.fullScreen);
        }
    }

    public class LocalizationSettings : ScriptableObject
    {
        [Serializable]
        public class Language
        {
            public string languageID = "en-US";
            public string languageName = "English";
        }

        public List<Language> languages = new List<Language>();
    }

    public class LocalizationLanguage : ScriptableObject
    {
        public string languageID = "en-US";
    }

    /// <summary>The scene's localization manager; instance is the last one awakened.</summary>
    public class LocalizationManager : MonoBehaviour
    {
        public static LocalizationManager instance;
        public LocalizationLanguage currentLanguageAsset;

        private void Awake()
        {
            instance = this;
        }
    }
}
