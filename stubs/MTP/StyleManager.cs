// Stand-in for Motion Titles Pack (Michsky.UI.MTP) StyleManager: a title whose texts are set by code and which is shown by activating it.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Michsky.UI.MTP
{
    public class StyleManager : MonoBehaviour
    {
        /// <summary>The title's text objects, in the order the style defines them.</summary>
        public List<TextMeshProUGUI> textItems = new List<TextMeshProUGUI>();

        /// <summary>Plays the out animation and disables the title; with no animation it is disabled at once.</summary>
        public void PlayOutAndDisable()
        {
            gameObject.SetActive(false);
        }
    }
}
