/*
 * Moves a selection marker horizontally to the preset x position of the chosen setting, applying
 * the current index on enable and again on every change.
 */
using Obvious.Soap;

using UnityEngine;

public class UI_SettingSelector : MonoBehaviour
{
    [SerializeField]
    private BoolVariable isLureDepthSettingEnabled;
    [SerializeField]
    private IntVariable settingSelected;
    [SerializeField]
    private float dragYPos;
    [SerializeField]
    private float reelYPos;
    [SerializeField]
    private float depthPos;
    [SerializeField]
    private float dragXPos;
    [SerializeField]
    private float reelXPos;
    [SerializeField]
    private float depthXPos;

    private void OnEnable()
    {
        SettingSelected_X_Pos_OnValueChanged(settingSelected.Value);
        settingSelected.OnValueChanged += SettingSelected_X_Pos_OnValueChanged;
    }

    private void OnDisable()
    {
        settingSelected.OnValueChanged -= SettingSelected_X_Pos_OnValueChanged;
    }

    /// <summary>
    /// Same mapping on the y axis, with the depth entry using depthPos; it rewrites only y and
    /// keeps x.
    /// </summary>
    private void SettingSelected_Y_Pos_OnValueChanged(int index)
    {
        var rectTransform = GetComponent<RectTransform>();
        Vector2 temp = rectTransform.anchoredPosition;

        switch (index)
        {
            case 0:
                temp.y = (dragYPos);
                break;
            case 1:
                temp.y = (reelYPos);
                break;
            case 2:
                temp.y = (depthPos);
                break;
        }

        rectTransform.anchoredPosition = temp;
    }

    /// <summary>
    /// Index 0 is drag, 1 reel and 2 depth; any other index leaves x unchanged, and y is always
    /// kept.
    /// </summary>
    private void SettingSelected_X_Pos_OnValueChanged(int index)
    {
        // The RectTransform is fetched on each call, so this object must have one.
        var rectTransform = GetComponent<RectTransform>();
        Vector2 temp = rectTransform.anchoredPosition;

        switch (index)
        {
            case 0:
                temp.x = dragXPos;
                break;
            case 1:
                temp.x = reelXPos;
                break;
            case 2:
                temp.x = depthXPos;
                break;
        }

        rectTransform.anchoredPosition = temp;
    }
}
