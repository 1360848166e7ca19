/*
 * Shows or hides a counter panel from one shared float and fills a bar image from another. Awake
 * subscribes to both variables and OnDestroy unsubscribes, so the handlers follow the object's
 * whole life rather than its enabled state. Start then hides the panel once.
 */
using System;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UI_ActionCounter : MonoBehaviour
{
    public FloatVariable actionCounter;
    public FloatVariable throwDistance;
    public FloatVariable maxCastPower;
    public float fadeDuration = 0.2f;
    [SerializeField]
    private GameObject counterObject;
    
    [SerializeField]
    private Image barImage;

    private void Start()
    {
        counterObject.SetActive(false);
    }

    private void Awake()
    {
        actionCounter.OnValueChanged += ActionCounterOnOnValueChanged;
        throwDistance.OnValueChanged += ThrowDistanceOnOnValueChanged;
    }

    private void OnDestroy()
    {
        actionCounter.OnValueChanged -= ActionCounterOnOnValueChanged;
        throwDistance.OnValueChanged -= ThrowDistanceOnOnValueChanged;
    }
    
    private void ThrowDistanceOnOnValueChanged(float distance)
    {
        // The fill is the distance as a share of the maximum cast power, e.g. a distance of 15
        // with a maximum of 30 fills half the bar.
        barImage.fillAmount = distance / maxCastPower.Value;
    }

    private void ShowMetersText(bool show, bool instant = false)
    {
        if (show)
        {
            counterObject.SetActive(true);
        }
        else
        {
            counterObject.SetActive(false);
        }
    }

    private void ActionCounterOnOnValueChanged(float value)
    {
        // Any positive count shows the panel; zero or a negative value hides it.
        ShowMetersText(value > 0f);
    }
}
