/*
 * Drives a stamina bar from shared variables: the fill follows stamina, the bar flashes red while
 * stamina is flagged as exhausted, and the whole group shows only in the fight state. Current
 * values are applied on enable before the change handlers are subscribed, and OnDisable
 * unsubscribes and clears the flash.
 */
using DG.Tweening;

using Obvious.Soap;

using UnityEngine;
using UnityEngine.UI;

public class UI_PlayerStaminaIndicator : MonoBehaviour
{
    [SerializeField]
    private FloatVariable playerStamina;
    [SerializeField]
    private BoolVariable isStaminaReachedZero;
    [SerializeField]
    private SoapCustomVariable.FSMVariable playerState;
    [SerializeField]
    private Image fillImage;
private Color startColor;
    private CanvasGroup canvasGroup;
    private void OnEnable()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // Captured on every enable so the flash can be undone; OnDisable stops a running flash and
        // puts the color back first, and a flash still due starts again here.
        startColor = fillImage.color;
        IsStaminaReachedZero_OnValueChanged(isStaminaReachedZero.Value);
        PlayerStamina_OnValueChanged(playerStamina.Value);
        playerState.OnValueChanged += PlayerState_OnValueChanged;
        playerStamina.OnValueChanged += PlayerStamina_OnValueChanged;
        isStaminaReachedZero.OnValueChanged += IsStaminaReachedZero_OnValueChanged;
    }

    private void OnDisable()
    {
        playerState.OnValueChanged -= PlayerState_OnValueChanged;
        playerStamina.OnValueChanged -= PlayerStamina_OnValueChanged;
        isStaminaReachedZero.OnValueChanged -= IsStaminaReachedZero_OnValueChanged;
        IsStaminaReachedZero_OnValueChanged(false);
    }

    private void PlayerState_OnValueChanged(SoapCustomVariable.State state)
    {
        // Only alpha changes, so the object stays active and its handlers stay subscribed while
        // hidden.
        canvasGroup.alpha = state == SoapCustomVariable.State.fight ? 1f : 0f;
    }
    private void IsStaminaReachedZero_OnValueChanged(bool value)
    {
        // Killing tweens on the image first keeps repeated true values from stacking flashes, and
        // stops a running flash before the color is restored.
        DOTween.Kill(fillImage);
        if (value)
            fillImage.DOColor(Color.red, 1f).SetLoops(-1, LoopType.Yoyo);
        else
            fillImage.color = startColor;
    }

    private void PlayerStamina_OnValueChanged(float value)
    {
        fillImage.fillAmount = value;
    }
}
