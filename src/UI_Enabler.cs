/*
 * Play shows the canvas group at full alpha, then fades it to zero over fadeTime after waiting
 * delayTime.
 */
using DG.Tweening;
using UnityEngine;

public class UI_Enabler : MonoBehaviourExtended
{
    [OwnComponent(ComponentSearchType.ThisGameObject)]
    private CanvasGroup canvasGroup;
    public float fadeTime = 1.5f;
    public float delayTime = 3f;

    public void Play()
    {
        // Kills any running fade so a repeated call restarts from full alpha.
        canvasGroup.DOKill();
        canvasGroup.alpha = 1f;
        canvasGroup.DOFade(0f, fadeTime).SetDelay(delayTime);
    }
}
