/*
 * Holds the line tension and current strength variables; its Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Obvious.Soap;
using TMPro;

public class UI_DamageIndicatorController : MonoBehaviour
{
    [SerializeField] FloatVariable lineTension;
    [SerializeField] FloatVariable currentStrength;

    void Start()
    {
    }

    void Update()
    {
    }
}
