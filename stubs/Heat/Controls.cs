// Stand-in for Heat UI (Michsky.UI.Heat) controls: switch, horizontal selector, dropdown, slider, input field and progress bar hold their values, save them to PlayerPrefs when asked, and raise their events.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Michsky.UI.Heat
{
    /// <summary>On/off switch; saved as the string "true"/"false" under "Switch_" + saveKey.</summary>
    public class SwitchManager : MonoBehaviour, IPointerClickHandler
    {
        public bool isOn = true;
        public bool isInteractable = true;
        public bool saveValue;
        public string saveKey = "Switch";
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        private void Awake()
        {
            if (saveValue && PlayerPrefs.HasKey("Switch_" + saveKey))
                isOn = PlayerPrefs.GetString("Switch_" + saveKey) == "true";
        }

        /// <summary>A click flips the switch.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!HeatClick.Accepts(this, isInteractable, eventData))
                return;
            if (isOn)
                SetOff();
            else
                SetOn();
        }

        public void SetOn()
        {
            isOn = true;
            if (saveValue)
                PlayerPrefs.SetString("Switch_" + saveKey, "true");
            onValueChanged.Invoke(true);
        }

        public void SetOff()
        {
            isOn = false;
            if (saveValue)
                PlayerPrefs.SetString("Switch_" + saveKey, "false");
            onValueChanged.Invoke(false);
        }
    }

    /// <summary>
    /// Steps through its items with NextItem/PreviousItem (no wrap); each step invokes the item's
    /// onItemSelect and onValueChanged(index), and saves the index under "HorizontalSelector_" + saveKey.
    /// </summary>
    public class HorizontalSelector : MonoBehaviour
    {
        [Serializable]
        public class Item
        {
            public string itemTitle = "Item Title";
            public UnityEvent onItemSelect = new UnityEvent();
        }

        public List<Item> items = new List<Item>();
        public int index;
        public int defaultIndex;
        public bool saveSelected;
        public string saveKey = "My Selector";
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        private void Awake()
        {
            InitializeSelector();
        }

        /// <summary>Sets index to the saved one when saving is on and a value is saved, else to defaultIndex; no events.</summary>
        public void InitializeSelector()
        {
            string key = "HorizontalSelector_" + saveKey;
            index = saveSelected && PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : defaultIndex;
            if (items.Count > 0)
                index = Mathf.Clamp(index, 0, items.Count - 1);
        }

        /// <summary>Lays out the label; nothing is drawn here.</summary>
        public void UpdateContentLayout()
        {
        }

        public void NextItem()
        {
            if (index < items.Count - 1)
                Select(index + 1);
        }

        public void PreviousItem()
        {
            if (index > 0 && items.Count > 0)
                Select(index - 1);
        }

        private void Select(int newIndex)
        {
            index = newIndex;
            if (saveSelected)
                PlayerPrefs.SetInt("HorizontalSelector_" + saveKey, index);
            items[index].onItemSelect.Invoke();
            onValueChanged.Invoke(index);
        }
    }

    /// <summary>
    /// Drop-down list; ChangeDropdownInfo(i) selects an item, invokes its onItemSelection and
    /// onValueChanged(i), and saves the index under "Dropdown_" + saveKey.
    /// </summary>
    public class Dropdown : MonoBehaviour
    {
        [Serializable]
        public class Item
        {
            public string itemName = "Dropdown Item";
            public UnityEvent onItemSelection = new UnityEvent();
        }

        public List<Item> items = new List<Item>();
        public int selectedItemIndex;
        public bool saveSelected;
        public string saveKey = "Dropdown";
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int index
        {
            get => selectedItemIndex;
            set => selectedItemIndex = value;
        }

        private void Awake()
        {
            if (saveSelected && PlayerPrefs.HasKey("Dropdown_" + saveKey))
                selectedItemIndex = PlayerPrefs.GetInt("Dropdown_" + saveKey);
        }

        public void CreateNewItem(string title)
        {
            items.Add(new Item { itemName = title });
        }

        public void ChangeDropdownInfo(int itemIndex)
        {
            if (itemIndex < 0 || itemIndex >= items.Count)
                return;
            selectedItemIndex = itemIndex;
            if (saveSelected)
                PlayerPrefs.SetInt("Dropdown_" + saveKey, itemIndex);
            items[itemIndex].onItemSelection.Invoke();
            onValueChanged.Invoke(itemIndex);
        }
    }

    /// <summary>
    /// Wraps a Slider: its changes are passed on to onValueChanged and saved as a float under
    /// "Slider_" + saveKey; a saved value is restored when the manager starts.
    /// </summary>
    public class SliderManager : MonoBehaviour
    {
        public Slider mainSlider;
        public bool saveValue;
        public string saveKey = "My Slider";
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        private Slider _hooked;

        private void Awake() => Hook();

        private void OnEnable() => Hook();

        private void Start() => Hook();

        private void Hook()
        {
            if (mainSlider == null || _hooked == mainSlider)
                return;
            if (_hooked != null)
                _hooked.onValueChanged.RemoveListener(SliderChanged);
            _hooked = mainSlider;
            if (saveValue && PlayerPrefs.HasKey("Slider_" + saveKey))
                mainSlider.value = PlayerPrefs.GetFloat("Slider_" + saveKey);
            mainSlider.onValueChanged.AddListener(SliderChanged);
        }

        private void SliderChanged(float value)
        {
            if (saveValue)
                PlayerPrefs.SetFloat("Slider_" + saveKey, value);
            onValueChanged.Invoke(value);
        }
    }

    /// <summary>Wraps a TMP_InputField; its submit is passed on to onSubmit.</summary>
    public class InputFieldManager : MonoBehaviour
    {
        public TMP_InputField inputText;
        public UnityEvent onSubmit = new UnityEvent();

        private TMP_InputField _hooked;

        private void Awake() => Hook();

        private void OnEnable() => Hook();

        private void Start() => Hook();

        private void Hook()
        {
            if (inputText == null || _hooked == inputText)
                return;
            if (_hooked != null)
                _hooked.onSubmit.RemoveListener(Submitted);
            _hooked = inputText;
            inputText.onSubmit.AddListener(Submitted);
        }

        private void Submitted(string text) => onSubmit.Invoke();
    }

    /// <summary>Bar between minValue and maxValue; SetValue clamps and sets barImage's fill.</summary>
    public class ProgressBar : MonoBehaviour
    {
        public Image barImage;
        public float currentValue;
        public float minValue;
        public float maxValue = 1f;

        public void SetValue(float newValue)
        {
            currentValue = Mathf.Clamp(newValue, minValue, maxValue);
            if (barImage != null)
                barImage.fillAmount = maxValue > minValue ? (currentValue - minValue) / (maxValue - minValue) : 0f;
        }
    }
}
