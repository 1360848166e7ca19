// Stand-in for Heat UI (Michsky.UI.Heat) PanelManager and ModalWindowManager: which panel is open and whether a window is on.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.UI.Heat
{
    /// <summary>Shows one of its panels at a time.</summary>
    public class PanelManager : MonoBehaviour
    {
        [Serializable]
        public class PanelItem
        {
            public string panelName = "My Panel";
            public GameObject panelObject;
        }

        public List<PanelItem> panels = new List<PanelItem>();
        public int currentPanelIndex;
        public UnityEvent<int> onPanelChanged = new UnityEvent<int>();

        /// <summary>On enable the current panel is shown and the others hidden, without an event.</summary>
        private void OnEnable()
        {
            if (panels.Count == 0)
                return;
            currentPanelIndex = Mathf.Clamp(currentPanelIndex, 0, panels.Count - 1);
            ShowCurrentPanel();
        }

        /// <summary>
        /// Opens the panel of that name: sets currentPanelIndex, hides the others, shows it, then
        /// invokes onPanelChanged. An unknown name or the panel already open changes nothing.
        /// </summary>
        public void OpenPanel(string newPanel)
        {
            int newPanelIndex = panels.FindIndex(p => p.panelName == newPanel);
            if (newPanelIndex < 0)
            {
                Debug.LogWarning($"[Panel Manager] Can't find a panel named '{newPanel}'.");
                return;
            }
            if (newPanelIndex == currentPanelIndex)
            {
                ShowCurrentPanel();
                return;
            }
            currentPanelIndex = newPanelIndex;
            ShowCurrentPanel();
            onPanelChanged.Invoke(currentPanelIndex);
        }

        private void ShowCurrentPanel()
        {
            for (int i = 0; i < panels.Count; i++)
            {
                if (i != currentPanelIndex && panels[i].panelObject != null)
                    panels[i].panelObject.SetActive(false);
            }
            GameObject current = panels[currentPanelIndex].panelObject;
            if (current != null)
                current.SetActive(true);
        }
    }

    /// <summary>A modal window: open means its GameObject is active.</summary>
    public class ModalWindowManager : MonoBehaviour
    {
        public bool isOn;
        public UnityEvent onOpen = new UnityEvent();
        public UnityEvent onClose = new UnityEvent();

        private void OnEnable()
        {
            isOn = true;
        }

        private void OnDisable()
        {
            isOn = false;
        }

        /// <summary>Activates the window and invokes onOpen; does nothing if it is already open.</summary>
        public void OpenWindow()
        {
            if (isOn && gameObject.activeSelf)
                return;
            isOn = true;
            gameObject.SetActive(true);
            onOpen.Invoke();
        }

        /// <summary>Invokes onClose and deactivates the window; does nothing if it is already closed.</summary>
        public void CloseWindow()
        {
            if (!isOn && !gameObject.activeSelf)
                return;
            isOn = false;
            onClose.Invoke();
            gameObject.SetActive(false);
        }
    }
}
