/*
 * Shows a 0–1 float setting as a whole-number percentage and updates it on every change: 0.755
 * shows as "76%".
 */
using DG.Tweening;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_PercentSettingText : MonoBehaviour
{
    [SerializeField] private FloatVariable setting;

    private TextMeshProUGUI textMesh;

    private void Awake()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        // Writes the current value before subscribing, so the text is right from the moment it is
        // enabled.
        Setting_OnValueChanged(setting.Value);
        setting.OnValueChanged += Setting_OnValueChanged;
    }

    private void OnDisable()
    {
        setting.OnValueChanged -= Setting_OnValueChanged;
    }
    
    private void Setting_OnValueChanged(float value)
    {
        textMesh.text = (value * 100).ToString("N0") + "%";
    }
    
    private void Start()
    {
      
    }

    private void Update()
    {
        
    }
}
