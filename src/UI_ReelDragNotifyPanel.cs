/*
 * Pops up a short notice whenever reel speed or drag changes, showing the setting's name and its
 * value as a percent, then fades the panel out after a delay. The panel starts invisible in Awake.
 */
using System.Collections;
using Obvious.Soap;
using TMPro;
using UnityEngine;

public class UI_ReelDragNotifyPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI percentText;
    
    [SerializeField]
    private TextMeshProUGUI nameText;

    public FloatVariable reelSpeed;
    
    public FloatVariable dragSetting;

    public float shadeFadeTime = 0.35f;
    public float shadeDelay = 1f;

    private CanvasGroup _canvasGroup;

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0f;
    }

    private void OnEnable()
    {
        reelSpeed.OnValueChanged += ReelSpeedOnOnValueChanged;
        dragSetting.OnValueChanged += DragSettingOnOnValueChanged;
    }

    private void OnDisable()
    {
        reelSpeed.OnValueChanged -= ReelSpeedOnOnValueChanged;
        dragSetting.OnValueChanged -= DragSettingOnOnValueChanged;
    }

    private void DragSettingOnOnValueChanged(float drag)
    {
        nameText.text = "Drag";

        // Values are fractions: 0.456 becomes 46%.
        percentText.text = Mathf.RoundToInt(drag * 100)+"%";
        
        EnablePanel();
    }

    private void ReelSpeedOnOnValueChanged(float speed)
    {
        nameText.text = "Reel";
        percentText.text = Mathf.RoundToInt(speed * 100) + "%";
        EnablePanel();
    }

    private void EnablePanel()
    {
        _canvasGroup.alpha = 1;
        // Stopping the previous fade first means each new change restarts the full delay and only
        // one fade runs at a time.
        StopAllCoroutines();
        StartCoroutine(Shade());
    }
    IEnumerator Shade()
    {
        yield return new WaitForSeconds(shadeDelay);
        while (true)
        {
            // shadeFadeTime is a rate per second, not a duration: at 0.35 the alpha falls from 1
            // to 0 in about 2.9 seconds.
            _canvasGroup.alpha -= Time.deltaTime * shadeFadeTime;
            if (_canvasGroup.alpha <= 0f) yield break;
            yield return null;
        }
    }
}
