/*
 * Fills a reeling-speed gauge: speed 0–1 maps to a target fill from 0 to MaxFillAmount, and Update
 * eases the image fill toward it; speed 0.5 with the default 0.38 gives 0.19.
 */
using Obvious.Soap;

using UnityEngine;
using UnityEngine.UI;

public class UI_ReelingSpeed : MonoBehaviour
{
    public FloatVariable ReelingSpeed;
    public float MaxFillAmount = .38f;
    
    [SerializeField]
    private Image _FillImage;

    private float _ReelingSpeed;
    
    private void OnEnable()
    {
        ReelingSpeedOnOnValueChanged(ReelingSpeed.Value);
        ReelingSpeed.OnValueChanged += ReelingSpeedOnOnValueChanged;
    }

    private void OnDisable()
    {
        ReelingSpeed.OnValueChanged -= ReelingSpeedOnOnValueChanged;
    }

    private void ReelingSpeedOnOnValueChanged(float speed)
    {
        _ReelingSpeed = Mathf.Lerp(0,MaxFillAmount, speed);
    }

    private void Update()
    {
        // At 60 fps each frame closes about 42% of the remaining gap.
        _FillImage.fillAmount = Mathf.Lerp(_FillImage.fillAmount, _ReelingSpeed, Time.deltaTime * 25);
    }
}
