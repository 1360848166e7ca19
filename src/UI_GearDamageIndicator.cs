/*
 * Shows line tension against gear strength on a set of fill images, updating only when tension
 * changes.
 */
using System.Collections.Generic;
using Obvious.Soap;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class UI_GearDamageIndicator : MonoBehaviour
{
    public FloatVariable LineTension;
    public FloatVariable MaxGearStrength;
    [SerializeField] private List<Image> fillImages;
    [SerializeField] private Color damageColor;

    private void OnEnable()
    {
        LineTension.OnValueChanged += OnLineTension;
    }

    /// <summary>
    /// Tension 30 over strength 60 gives 0.5, so each image is half filled and tinted halfway from
    /// white to the damage color.
    /// </summary>
    private void OnLineTension(float value)
    {
        foreach (var img in fillImages)
        {
            var normalized = value / MaxGearStrength.Value;
            img.fillAmount = normalized;
            img.color = Color.Lerp(
                Color.white,
                damageColor,
                normalized
            );
        }
    }


    private void OnDisable()
    {
        LineTension.OnValueChanged -= OnLineTension;
    }
}
