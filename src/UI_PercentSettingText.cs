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
        DragSetting_OnValueChanged(setting.Value);
        setting.OnValueChanged += DragSetting_OnValueChanged;
    }

    private void OnDisable()
    {
        setting.OnValueChanged -= DragSetting_OnValueChanged;
    }
    
    private void DragSetting_OnValueChanged(float value)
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
