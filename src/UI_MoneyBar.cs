/*
 * Shows the player's money. Each change plays the bar in, then counts the displayed figure to the
 * new value over one second after a 0.1 second delay.
 */
using DG.Tweening;
using Obvious.Soap;
using TMPro;
using UnityEngine;

public class UI_MoneyBar : MonoBehaviour
{
    public FloatVariable PlayerMoney;

    [SerializeField]
    private TextMeshProUGUI _MoneyText;

    private float _Money;
    private Animator _Animator;
    private bool isPlayingTween;

    private void Awake()
    {
        _Animator = GetComponent<Animator>();
        // Starting in "Out" keeps the bar hidden until the first money change.
        _Animator.Play("Out");
    }

    private void OnEnable()
    {
        _Money = PlayerMoney.Value;
        UpdateText();

        PlayerMoney.OnValueChanged += PlayerMoneyOnOnValueChanged;
    }

    private void OnDisable()
    {
        PlayerMoney.OnValueChanged -= PlayerMoneyOnOnValueChanged;
    }

    private void PlayerMoneyOnOnValueChanged(float money)
    {
        var init = 0f;
        isPlayingTween = true;
        _Animator.Play("In");
        DOTween.To(() => _Money, value => _Money = value, money, 1f)
            .SetDelay(0.1f)
            .OnUpdate(() => {
                UpdateText();
            })
            .OnComplete(() => {
                isPlayingTween = false;
            })
            .Play();

        // A five-second tween of a throwaway value acts as a timer. When it ends, it plays "Out"
        // unless the money count is still running.
        DOTween.To(() => init, value => init = value, 5f, 5f)
            .OnComplete(() =>
            {
                if(isPlayingTween)
                    return;
                _Animator.Play("Out");
            });
        
        
    }

    private void UpdateText()
    {
        // "F" uses the culture's default decimal count, usually two, so 12.5 shows as 12.50$.
        _MoneyText.text = _Money.ToString("F") + "$";
    }
}
