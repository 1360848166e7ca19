/*
 * Flashes a gear-broken notice. On each damage event it appears fully, waits delay seconds, then
 * fades out over fadeTime.
 */
using UnityEngine;
using DG.Tweening;
using Obvious.Soap;

public class UI_GearBreaked : MonoBehaviour
{
    [SerializeField] float delay = 4f;
    [SerializeField] float fadeTime = 2f;
    [SerializeField] ScriptableEventNoParam onGearDamaged;
    CanvasGroup canvasGroup;

    void OnEnable()
    {
        canvasGroup = canvasGroup? canvasGroup : GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        onGearDamaged.OnRaised += Show;
    }

    void OnDisable()
    {
        onGearDamaged.OnRaised -= Show;
    }

    void Show()
    {
        // Ends any running fade so that a repeated event starts the delay over rather than
        // stacking fades.
        canvasGroup.DOKill(canvasGroup);
        canvasGroup.alpha = 1;
        canvasGroup.DOFade(0, fadeTime).SetDelay(delay);
    }
}
