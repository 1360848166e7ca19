/*
 * Restores saved settings from PlayerPrefs and relays changes of three shared Soap variables to
 * UnityEvents. Start runs the load: each configured entry builds a key from a type prefix plus its
 * name, reads the stored value in the format of that type, writes it into whichever int, bool or
 * float variable is assigned, and fires the first event bind whose value matches. A shared bool
 * flag makes any later load return at once while it stays true. After the loop, a stored
 * resolution index is applied through the graphics manager and the three relay events fire with
 * the current values, so listeners start in sync.
 */
using System.Collections.Generic;
using Michsky.UI.Heat;
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.HighDefinition;

public class GameSettingBinder : MonoBehaviour
{
    /// <summary>
    /// One saved setting: the control type picks the key prefix and how the stored value is read;
    /// any of the three variable slots left null is skipped.
    /// </summary>
    [System.Serializable]
    public struct SettingsPrefs
    {
        public enum SettingsType
        {
            HorizontalSelector,
            Switch,
            Dropdown,
            Slider,
        }

        public SettingsType type;
        public string prefsKey;

        public IntVariable soapVariableToUpdate;
        public BoolVariable soapBoolVariableToUpdate;
        public FloatVariable soapFloatVariableToUpdate;

        [System.Serializable]
        public struct ValueToEventBind
        {
            public int value;
            public UnityEvent unityEvent;
        }

        /// <summary>
        /// Checked in list order; only the first bind whose value equals the loaded value is
        /// invoked.
        /// </summary>
        public List<ValueToEventBind> eventBinds;
    }

    public GraphicsManager graphicsManager;
    public BoolVariable settings_loadedFromPlayerPrefs;

    public UnityEvent<int> OnSettingChanged = new UnityEvent<int>();
    public UnityEvent<float> OnChangeAudioUnderwater = new UnityEvent<float>();
    public UnityEvent<int> OnChangeDrawDistance = new UnityEvent<int>();
    public IntVariable SettingLevel;
    public FloatVariable MouseSensitivity;
    public FloatVariable settings_audio_underwater;
    public IntVariable settings_drawDistance;
    public List<SettingsPrefs> settingsPrefsToLoad;

    private void Start()
    {
        LoadFromPlayerPrefs();
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so values written into these variables during
        // LoadFromPlayerPrefs already reach the relays.
        SettingLevel.OnValueChanged += SettingLevelOnOnValueChanged;
        settings_audio_underwater.OnValueChanged += Settings_audio_underwater_OnValueChanged;
        settings_drawDistance.OnValueChanged += Settings_drawDistance_OnValueChanged;
    }

    private void OnDisable()
    {
        SettingLevel.OnValueChanged -= SettingLevelOnOnValueChanged;
        settings_audio_underwater.OnValueChanged -= Settings_audio_underwater_OnValueChanged;
        settings_drawDistance.OnValueChanged -= Settings_drawDistance_OnValueChanged;
    }

    private void SettingLevelOnOnValueChanged(int level)
    {
        OnSettingChanged.Invoke(level);
    }

    private void Settings_audio_underwater_OnValueChanged(float volume)
    {
        OnChangeAudioUnderwater.Invoke(volume);
    }

    private void Settings_drawDistance_OnValueChanged(int level)
    {
        OnChangeDrawDistance.Invoke(level);
    }

    void LoadFromPlayerPrefs()
    {
        // The flag is set before any value is read, so a later call returns here even if this one
        // stops partway.
        if (settings_loadedFromPlayerPrefs.Value)
        {
            return;
        }

        settings_loadedFromPlayerPrefs.Value = true;
        foreach (var prefToLoad in settingsPrefsToLoad)
        {
            string prefix = "";
            switch (prefToLoad.type)
            {
                case SettingsPrefs.SettingsType.HorizontalSelector:
                    prefix = "HorizontalSelector_";
                    break;
                case SettingsPrefs.SettingsType.Switch:
                    prefix = "Switch_";
                    break;
                case SettingsPrefs.SettingsType.Dropdown:
                    prefix = "Dropdown_";
                    break;
                case SettingsPrefs.SettingsType.Slider:
                    prefix = "Slider_";
                    break;
            }

            // Example: a Slider entry with prefsKey "Volume" reads the key "Slider_Volume".
            string playerPrefKey = prefix + prefToLoad.prefsKey;
            if (PlayerPrefs.HasKey(playerPrefKey))
            {
                float loadedValue = 0;
                if (prefToLoad.type == SettingsPrefs.SettingsType.Switch)
                {
                    // Switch values are stored as strings; only the exact text "true" gives 1,
                    // anything else gives 0.
                    loadedValue =
                        ((PlayerPrefs.GetString(playerPrefKey)) == "true" ? 1 : 0);
                }
                else if (prefToLoad.type == SettingsPrefs.SettingsType.HorizontalSelector ||
                         prefToLoad.type == SettingsPrefs.SettingsType.Dropdown)
                {
                    loadedValue = PlayerPrefs.GetInt(playerPrefKey);
                }
                else if (prefToLoad.type == SettingsPrefs.SettingsType.Slider)
                {
                    loadedValue = PlayerPrefs.GetFloat(playerPrefKey);
                }

                if (prefToLoad.soapVariableToUpdate != null)
                {
                    // The cast truncates toward zero, so a slider value of 2.7 is written as 2.
                    prefToLoad.soapVariableToUpdate.Value = (int)loadedValue;
                }

                if (prefToLoad.soapBoolVariableToUpdate != null)
                {
                    // Only a loaded value of exactly 1 maps to true; 0.5 or 2 both give false.
                    prefToLoad.soapBoolVariableToUpdate.Value = loadedValue == 1 ? true : false;
                }

                if (prefToLoad.soapFloatVariableToUpdate != null)
                {
                    prefToLoad.soapFloatVariableToUpdate.Value = loadedValue;
                }

                foreach (var bind in prefToLoad.eventBinds)
                {
                    // The int bind value is compared with the float, so a fractional slider value
                    // matches no bind.
                    if (bind.value == loadedValue)
                    {
                        bind.unityEvent.Invoke();
                        break;
                    }
                }
            }
        }

        //special case resolutions
        var resProxKey = "Dropdown_Resolution";
        if (PlayerPrefs.HasKey(resProxKey))
        {
            int loadedValue = PlayerPrefs.GetInt(resProxKey);
            // Keeps the stored index inside the current resolution list: with 5 resolutions, a
            // stored 9 becomes 4.
            loadedValue = Mathf.Clamp(loadedValue, 0, Screen.resolutions.Length - 1);
            graphicsManager?.InitializeResolutions();
            graphicsManager?.SetResolution(loadedValue);
        }


        // Reached only on the first load, and fired even when nothing was stored, so listeners
        // receive the current values.
        OnSettingChanged.Invoke(SettingLevel.Value);
        OnChangeAudioUnderwater.Invoke(settings_audio_underwater.Value);
        OnChangeDrawDistance.Invoke(settings_drawDistance.Value);
    }
}
