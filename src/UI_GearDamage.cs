/*
 * Shows gear damage as a mask fill and a percentage, and flashes the gear icon red when the damage
 * changes or a damage event fires. Each frame it copies the tension into the fill bar, gives the
 * bar and the text the icon's colour, and moves the icon back toward white.
 */
using UnityEngine;
using UnityEngine.UI;
using Obvious.Soap;
using TMPro;

public class UI_GearDamage : MonoBehaviour
{
    public FloatVariable tensionScale;
    [SerializeField] Image _FillImage;
    [SerializeField] Image _GearImage;
    [SerializeField] Image maskImage;
    [SerializeField] FloatVariable GearDamage;
    [SerializeField] TextMeshProUGUI DamageText;

    [SerializeField] ScriptableEventNoParam _onDamageRaised;

    void OnEnable()
    {
        // The current value is applied first, so the display is correct before any change arrives.
        GearDamageOnOnValueChanged(GearDamage.Value);
        GearDamage.OnValueChanged += GearDamageOnOnValueChanged;

        _onDamageRaised.OnRaised += OnDamageRaisedOnOnRaised;
        
    }

    void OnDisable()
    {
        GearDamage.OnValueChanged -= GearDamageOnOnValueChanged;
        _onDamageRaised.OnRaised -= OnDamageRaisedOnOnRaised;
    }

    private void OnDamageRaisedOnOnRaised()
    {
        _GearImage.color = Color.red;
    }

    private void GearDamageOnOnValueChanged(float damage)
    {
        maskImage.fillAmount = damage;

        // Damage is shown as a fraction of 100, e.g. 0.37 shows 37%.
        DamageText.text = $"{(damage*100):0}%";
        _GearImage.color = Color.red;
    }

    private void Update()
    {
        _FillImage.fillAmount = tensionScale.Value;
        _FillImage.color = _GearImage.color;
        DamageText.color = _GearImage.color;

        if (_GearImage.color == Color.white)
            return;

        // Adds 25 per second to each channel, capped at 1, which is back to white in about 0.04 s.
        Color color = _GearImage.color + Color.white * Time.deltaTime * 25;
        _GearImage.color = new Color(Mathf.Min(color.r, 1f), Mathf.Min(color.g, 1f), Mathf.Min(color.b, 1f), Mathf.Min(color.a, 1f));
    }
}
